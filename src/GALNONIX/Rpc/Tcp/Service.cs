/*
 * Pairs a reflected method with the object it is invoked on; DuplexProcessor gets one from the
 * dispatcher by method key and passes both to CreateServerTransaction to serve an incoming
 * request.
 */
using System.Reflection;

namespace GALNONIX.Rpc.Tcp
{
    public class Service
    {
        private MethodInfo method;
        private object obj;

        public MethodInfo Method
        {
            get
            {
                return method;
            }

            set
            {
                method = value;
            }
        }

        public object Obj
        {
            get
            {
                return obj;
            }

            set
            {
                obj = value;
            }
        }

        public Service(MethodInfo method, object obj)
        {
            Method = method;
            Obj = obj;
        }

        public Service()
        {
        }
    }
}
