/*
 * Gives a callback lazy access to a response: the payload is decoded only when GetValue or
 * GetError first asks, using the type the caller supplies.
 */
using System;
using GALNONIX.Rpc.Serialize;

namespace GALNONIX.Rpc.Tcp.Client.Duplex
{
    public class RpcResult
    {

        RpcResponse response;

        public RpcResult(RpcResponse response)
        {
            this.response = response;
        }

        public Object GetValue(Type type)
        {
            if (response.Result == null)
            {
                // Decoding happens only while Result is null, so a value already present is
                // returned as is; a decode that still yields null falls through to the exception
                // check.
                response.Decode(new System.Type[] { type });
            }
            if (response.Result == null)
            {
                if (response.Exception != null)
                {
                    throw response.Exception;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return response.Result;
            }
        }

        public System.Exception GetError()
        {
            if (response.Exception == null)
            {
                try
                {
                    // Any failure while decoding is ignored, so the method returns whatever
                    // Exception holds afterwards, which may be null.
                    response.Decode(new System.Type[] { typeof(void) });
                }
                catch (System.Exception)
                {
                }
            }
            return response.Exception;
        }

        public RpcResponse GetResponse()
        {
            return this.response;
        }
    }
}
