using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Creates the protocol used over a given transport, so one factory can serve every new
    /// connection.
    /// </summary>
    public interface TProtocolFactory
    {
        /// <summary>
        /// Get the TProtocol to being using.
        /// </summary>
        /// <param name="trans">trans to use.</param>
        TProtocol GetProtocol(TTransport trans);
    }

}
