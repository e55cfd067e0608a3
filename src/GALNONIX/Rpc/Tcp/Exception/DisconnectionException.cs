/*
 * Plain exception type that only passes its message to System.Exception.
 */
using System;

namespace GALNONIX.Rpc.Tcp.Exception { 
    public class DisconnectionException : System.Exception {
        public DisconnectionException(string message) : base(message)  {

        }
    }
}
