/*
 * Plain exception type that only passes its message to System.Exception.
 */
namespace GALNONIX.Rpc.Tcp.Exception
{

    using System;

    public class TransactionTimeoutException : System.Exception
    {
        public TransactionTimeoutException(string message) : base(message)
        {
        }
    }
}
