/*
 * Internal exception type that only passes its message to System.Exception.
 */
using System;

namespace GALNONIX.Rpc.Tcp.Exception {
    class NotFoundWrapObjectException : System.Exception {
        public NotFoundWrapObjectException(string message) : base(message) {

        }
    }
}
