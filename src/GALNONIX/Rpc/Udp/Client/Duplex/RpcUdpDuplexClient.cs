/*
 * Process-wide facade over a single UDP duplex connection. Connect obtains the connection from
 * RpcConnectionManager with type UDP_DUPLEX, which the manager opens as a UdpRealRpcConnection,
 * and gives it this client's dispatcher and disconnection handler. Callback registers objects in
 * that dispatcher so the peer's requests can reach them. The Invoke and Service overloads forward
 * to the connection, and the InvokeSync variants block the caller on an AutoResetEvent until the
 * reply callback fires.
 */
using System;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp;
using GALNONIX.Rpc.Tcp.Client.Duplex;

namespace GALNONIX.Rpc.Udp.Client.Duplex { 
	public class RpcUdpDuplexClient
	{ 
		private static RpcUdpDuplexClient INSTANCE = new RpcUdpDuplexClient();

		public  static RpcUdpDuplexClient Instance {
			
			get {
				if (null == INSTANCE)
				{
					INSTANCE = new RpcUdpDuplexClient();
				}
				return  INSTANCE;
			}
		}

		private ServiceDispatcher dispatcher = new ServiceDispatcher();
		private Action<UdpRealRpcConnection> rpcEvent;

		private UdpRealRpcConnection conn;
		private RpcConnectionManager connManager;
		private string address;
		private int port;

		private RpcUdpDuplexClient ()
		{ 
			Init(RpcConnectionManager.INSTANCE);
		}

		public void Init (RpcConnectionManager connManager)
		{
			this.connManager = connManager;
		}
		
		/// <summary>
		/// Connect must run before Service or Invoke, which use conn without a null check; after
		/// Close, conn is null again. A second call with the same address and port gets the
		/// manager's existing connection.
		/// </summary>
		public bool Connect (String address, int port)
		{
			this.address = address;
			this.port = port;
			conn = ((UdpRealRpcConnection)connManager.GetConnection (address, port, RpcConnectionType.UDP_DUPLEX));
			conn.Dispatcher = dispatcher;
			conn.SetDisconnectionEvent (rpcEvent);
			return true;
		}
		
		/// <summary>
		/// Close comes before Destroy, since Destroy does nothing while the transport is still
		/// open.
		/// </summary>
		public void Close ()
		{
			if (null != conn) {
				conn.Close ();
				conn.Destroy ();
				conn = null;
			}
		}
		
		public void Callback (Object service)
		{
			dispatcher.Regist (service);
		}
		
		public void Service (String serviceMethodName, Object[] args)
		{
			conn.Service (serviceMethodName, args);
		}
		
		public void Service (String serviceMethodName)
		{
			conn.Service (serviceMethodName, new object[]{});
		}
		
		public void Invoke (String serviceMethodName, Action<RpcResult> callback, Object[] args)
		{
			try {
				conn.Invoke (null, serviceMethodName, callback, MessageType.CALL, args);
			} catch (Exception e) {
				throw e;
			}
		}
		
		/// <summary>
		/// If the callback already ran during Invoke, rs is set and the wait is skipped. A timeout
		/// of 0 or less waits with no limit. Otherwise the method returns whatever the callback
		/// stored by then, null if it has not run.
		/// </summary>
		public RpcResult InvokeSync (String serviceMethodName, Object[] args, int millisecondTimeout)
		{
			System.Threading.AutoResetEvent sync = new System.Threading.AutoResetEvent (false);
			RpcResult rs = null;
			Action<RpcResult> call = (t) => {
				rs = t;
				sync.Set ();
			};
						
			try {
				Invoke (serviceMethodName, call, args);
			} catch (Exception e) {
				throw e;
			}
			
			if (null == rs) {
				if (0 < millisecondTimeout) {
					sync.WaitOne (millisecondTimeout);
				} else {
					sync.WaitOne ();
				}
			}
			
			return rs;
		}

		/// <summary>
		/// Reports only whether a reply came within the timeout; the result itself is dropped. The
		/// timeout goes to WaitOne as is, so 0 checks without waiting.
		/// </summary>
		public bool InvokeSyncTime (String serviceMethodName, Object[] args, int millisecondTimeout)
		{
			System.Threading.AutoResetEvent sync = new System.Threading.AutoResetEvent (false);
			Action<RpcResult> call = (t) => {
				sync.Set ();
			};

			try {
				Invoke (serviceMethodName, call, args);
			} catch (Exception e) {
				throw e;
			}

			return sync.WaitOne (millisecondTimeout);
		}
		
		public RpcResult InvokeSync (String serviceMethodName,  Object[] args)
		{
			return InvokeSync (serviceMethodName, args, 0);
		}
		
		public RpcResult InvokeSync (String serviceMethodName)
		{
			return InvokeSync (serviceMethodName, new Object[]{}, 0);
		}
		
		public void Invoke (String serviceMethodName, Action<RpcResult> callback)
		{
			Invoke (serviceMethodName, callback, new Object[] { });
		}

		public void OnDisconnection(Action<UdpRealRpcConnection> rpcEvent) {

			this.rpcEvent = rpcEvent;
			if (conn != null)
			{
				// A handler set before Connect is attached by Connect.
				conn.SetDisconnectionEvent(rpcEvent);
			}
		}


	}
}
