/*
 * Same role as RealRpcConnection, over UDP. The constructor opens a Thrift binary protocol on a
 * TUdp transport and queues ReadMessage on the thread pool, which passes each frame to the shared
 * DuplexProcessor. Outgoing calls take a seqid from RpcConnectionManager. Calls that expect a
 * reply are kept in transMap until DuplexProcessor, the manager's timeout pass or Destroy removes
 * them. Unlike the TCP class, one-way SERVICE requests are never registered, and a failed read
 * fires the disconnection handler and closes and destroys the connection from inside the loop.
 */
using System;
using System.Collections;
using System.Net;
using System.Reflection;
using System.Threading;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Tcp.Transport;
using GALNONIX.Rpc.Util;
using Thrift.Protocol;
using Thrift.Transport;

namespace GALNONIX.Rpc.Udp { 
	public class UdpRealRpcConnection : RpcConnection
	{
		
		/// <summary>
		/// This connection's pending calls keyed by seqid, so Destroy fails only its own.
		/// </summary>
		private Hashtable transMap = Hashtable.Synchronized(new Hashtable());
		
		
		private RpcConnectionPosition position = RpcConnectionPosition.CLIENT;
		private RpcConnectionType type = RpcConnectionType.UDP_DUPLEX;
		private TProtocol proto;
		/// <summary>
		/// Shared by all UDP connections; each call works only on the connection passed in.
		/// </summary>
		private static DuplexProcessor processor = new DuplexProcessor();
		private string remoteAddress;
		private int remotePort;
		private Object extra;
		private Action<UdpRealRpcConnection> rpcEvent;
		private ServiceDispatcher dispatcher;
		private IPEndPoint endpoint;
		
		public TProtocol Proto {
			get {
				return proto;
			}
		}
		
		public RpcConnectionType Type {
			get {
				return type;
			}
		}
		
		public  string RemoteAddress {
			get {
				return remoteAddress;
			}
		}
		
		public  int RemotePort {
			get {
				return remotePort;
			}
		}
		
	
		public object Extra {
			get {
				return extra;
			}
			set {
				extra = value;
			}
		}
		
	
		
		
	
		public  ServiceDispatcher Dispatcher {
			get { 
				return dispatcher;
			} 
			set {
				this.dispatcher = value;
			}
		}

		public Hashtable TransMap
		{
			get
			{
				return transMap;
			}
		}

		public IPEndPoint Endpoint {
			get {
				return endpoint;
			}
		}

		/// <summary>
		/// IPAddress.Parse accepts only a numeric address, so a host name throws FormatException
		/// before any transport is opened. A failed Connect likewise throws before the read thread
		/// is queued.
		/// </summary>
		internal UdpRealRpcConnection (string address, int port, RpcConnectionPosition position, RpcConnectionType type)
		{
			this.remoteAddress = address;
			this.remotePort = port;
			this.position = position;
			this.type = type;

			endpoint = new IPEndPoint (IPAddress.Parse (address), port);
			proto = Connect (remoteAddress, remotePort);
			ThreadPool.QueueUserWorkItem (new WaitCallback (ReadMessage), this);
		}
		
	

		private TProtocol Connect (string address, int port)
		{
			UnityEngine.Debug.Log("------------------------------------connect "+address+":"+port+"----------------------------------------");
			TUdp clinet = new TUdp(address,port);
			clinet.Open();
			TBinaryProtocol binaryProtocol = new TBinaryProtocol (new BufferIOStreamTransport (clinet));
			
			return binaryProtocol;
		}

		public Boolean IsOpen {
			get {
				if (null != proto && null != proto.Transport && proto.Transport.IsOpen) {
					return true;
				}

				return false;
			}
		}
	    
	    
		
	
		public void Invoke (ExtendsMessage extMsg, String serviceMethodName, Action<RpcResult> callback, byte reqType, Object[] args)
		{
			if (null == proto)
				throw new ArgumentNullException ();

			if (null == serviceMethodName || serviceMethodName.Equals (""))
				throw new ArgumentNullException ("ServiceMethodName is null");

			int seqid = RpcConnectionManager.INSTANCE.GetSeqid ();
			RpcDuplexClientTransaction client = CreateClientTransaction (null, serviceMethodName, args, callback, seqid, reqType);
			try {
				client.SendRequest ();
			} catch (Exception e) {
				Logger.LogUI("SendRequest error:" + e);

				APP.SendLog("SendRequest error:" + e, APP.LogType.Error);
				throw e;
			}
		}
		
		public void Invoke (String serviceMethodName, Action<RpcResult> callback, Object[] args)
		{
			Invoke (null, serviceMethodName, callback, MessageType.CALL, args);
		}
		
		public void Service (String serviceMethodName, Object[] args)
		{
			Invoke (null, serviceMethodName, null, MessageType.SERVICE, args);
		}
		
		/// <summary>
		/// Runs on the pool thread. If Process throws, the link has failed: the disconnection event
		/// fires, Close ends the loop and Destroy fails the pending calls.
		/// </summary>
		public void ReadMessage (Object obj)
		{
			UdpRealRpcConnection self=(UdpRealRpcConnection) obj;
			try {
				// There is no break on failure. The Close in the catch nulls proto, and that ends
				// the loop.
				while (proto != null) { 
					try {
						processor.Process (self);
					} catch (Exception e) {
						Logger.LogUI("Process "+e.Message);
                        UnityEngine.Debug.LogError("Process " + e.Message);
						APP.SendLog ("Process " + e.Message, APP.LogType.Error);
						if (self != null && this.GetDisconnectionEvent() != null)
						{
							this.GetDisconnectionEvent().Invoke(self);
						}
						// Destroy returns early while the transport is still open, so Close goes
						// first.
						self.Close();
						self.Destroy();
					}
				}
			} catch (Exception e) {
				UnityEngine.Debug.Log("Reading thread "+e.Message);
                UnityEngine.Debug.LogError("Reading thread :" + e);
				Logger.LogUI("ReadMessage error" + e);
				APP.SendLog("ReadMessage Error:" + e, APP.LogType.Error);
			}
			
			// Reached once proto is null or the outer catch fired. The handler fires only on a
			// Process failure, so a loop ended by an outside Close does not raise it. For a
			// connection still in the manager's map, RemoveConnection then closes again (no
			// effect) and calls Destroy.
			self.Close ();
			RpcConnectionManager.INSTANCE.RemoveConnection (self.RemoteAddress, self.RemotePort);
            UnityEngine.Debug.LogError(self.RemoteAddress + ":" + self.RemotePort + "------------------IO thread has dead");
			APP.SendLog(self.RemoteAddress + ":" + self.RemotePort + "------------------IO thread has dead",APP.LogType.Error);
		}



		/// <summary>
		/// Take-and-remove, as in the TCP class; an unknown seqid yields null.
		/// </summary>
		internal RpcDuplexClientTransaction GetClientTransaction (int seqid)
		{
			RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction)transMap [seqid];
			transMap.Remove (seqid);
			return clientTransaction;
		}

		public RpcDuplexServerTransaction CreateServerTransaction (MethodInfo method, Object iface)
		{
			RpcDuplexServerTransaction serverTransaction = new RpcDuplexServerTransaction (method, iface, this);
			return serverTransaction;
		}
		
		public RpcDuplexServerTransaction CreateExceptionServerTransaction ()
		{
			return new RpcDuplexServerTransaction(this);
		}
		
		protected RpcDuplexClientTransaction CreateClientTransaction (ExtendsMessage extMsg, String serviceMethodName, Object[] requestArgs,
                                                                       Action<RpcResult> callback, int seqid, byte reqType)
		{
			RpcRequest request = new RpcRequest ();
			request.ReqArgs = requestArgs;
			request.SeqId = seqid;
			request.ServiceMethodName = Utils.StringHashCode (serviceMethodName);
			request.RequestType = reqType;

			try {
				request.Encode ();
			} catch (Exception e) {
				APP.SendLog(" request.Encode  : "+e, APP.LogType.Error);
				throw e;
			}
			RpcDuplexClientTransaction clientTransaction = new RpcDuplexClientTransaction (request, callback, proto);
            // One-way SERVICE requests carry no callback and expect no reply, so they are sent
            // unregistered. Neither the timeout pass nor Destroy will ever see them.
            if (reqType != MessageType.SERVICE)
            {
                transMap.Add(seqid, clientTransaction);
                 APP.SendLog(seqid + " craeted   " + transMap.Count, APP.LogType.Log);
            }
			return clientTransaction;
		}
		
		/// <summary>
		/// Nulls proto after closing, which ends ReadMessage's loop and lets Destroy proceed; later
		/// calls do nothing.
		/// </summary>
		public void Close ()
		{	
			if (null != proto && null != proto.Transport) {
				proto.Transport.Close ();

				proto = null;
				APP.SendLog(" proto Close", APP.LogType.Error);
			}
		} 
		
		
		public void Destroy ()
		{
			if (IsOpen) {
				return;
			}
				
			// Fails this connection's pending calls. Each failure is caught so one bad callback
			// does not stop the rest. Only the entries walked are removed, so a call added
			// meanwhile is not dropped without an answer.
			IDictionaryEnumerator rospEnum = ((Hashtable)transMap.Clone()).GetEnumerator ();
			while (rospEnum.MoveNext()) { 
				RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction)rospEnum.Value;
				transMap.Remove (rospEnum.Key);
	
				try {
			
					RpcResponse response = RpcResponse.FromException (new GALNONIX.Rpc.Tcp.Exception.DisconnectionException ("Destroy Rpc connection"), clientTransaction.Request.Body);
					clientTransaction.RecResponse (response);
				} catch (Exception e) {
					APP.SendLog (e + "", APP.LogType.Error);
					UnityEngine.Debug.LogError(e + "");
				}
				
			}
		}

		/// <summary>
		/// The RpcConnection-typed path, the one DuplexProcessor calls. It does the same
		/// take-and-remove as the internal method above.
		/// </summary>
		RpcDuplexClientTransaction RpcConnection.GetClientTransaction (int seqid)
		{
			RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction)transMap [seqid];
			transMap.Remove (seqid);
			return clientTransaction;
		}


		/// <summary>
		/// Replaces the handler. RpcUdpDuplexClient sets it on Connect and again from
		/// OnDisconnection.
		/// </summary>
		public void SetDisconnectionEvent(Action<UdpRealRpcConnection> rpcEvent) {
			this.rpcEvent = rpcEvent;
		}
		public Action<UdpRealRpcConnection> GetDisconnectionEvent()
		{
	        return this.rpcEvent;
		}

	}
}
