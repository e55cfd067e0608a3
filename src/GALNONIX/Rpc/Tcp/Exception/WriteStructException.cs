/*
 * Internal exception type that only passes its message to System.Exception.
 */
using System;

namespace GALNONIX.Rpc.Tcp.Exception
{
    class WriteStructException : System.Exception {
        public WriteStructException(string message) : base(message) {

        }
    }
}
