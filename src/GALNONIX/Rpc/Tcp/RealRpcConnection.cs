/*
 * Owns one TCP link to address:port. The constructor opens a Thrift binary protocol over a
 * buffered socket and queues ReadMessage on the thread pool, which feeds each incoming frame to
 * the shared DuplexProcessor until the link fails or Close nulls proto. Outgoing calls get a seqid
 * from RpcConnectionManager and are registered in transMap before they are sent. They are taken
 * out when the matching reply arrives, when the manager's timeout pass fails them, or when Destroy
 * fails them after the link is gone. transMap is touched from the caller's thread, the read thread
 * and the timer thread, hence the synchronized Hashtable.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Tcp.Exception;
using GALNONIX.Rpc.Tcp.Transport;
using GALNONIX.Rpc.Util;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Object = System.Object;

namespace GALNONIX.Rpc.Tcp {
	/// <summary>
	/// Raised on the read thread as it ends, before the connection is closed and removed from the
	/// manager.
	/// </summary>
	public delegate void OnDisconnection(RealRpcConnection conn);

    public class RealRpcConnection : RpcConnection
	{ 
		/// <summary>
		/// This connection's pending calls, so Destroy fails only its own.
		/// </summary>
		private Hashtable transMap = Hashtable.Synchronized (new Hashtable());
        /// <summary>
        /// One processor is shared by every TCP connection; each call works only on the connection
        /// passed in.
        /// </summary>
        private static DuplexProcessor processor = new DuplexProcessor();

		
		private RpcConnectionPosition position = RpcConnectionPosition.UNKNOW;
		private RpcConnectionType type = RpcConnectionType.UNKNOW;
		private TProtocol proto;
		

	
		private string remoteAddress;
		private int remotePort;
		private object extra;
		private OnDisconnection disconnectionEvent;
		
		private long aliveTime;
		private ServiceDispatcher dispatcher;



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
		
		public string RemoteAddress {
			get {
				return remoteAddress;
			}
		}
		
		public int RemotePort {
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

		public OnDisconnection DisconnectionEvent{
			set{
				disconnectionEvent = value;
			}
		}
		
		public  long AliveTime {
			get {
				return aliveTime;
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
		
		public Hashtable TransMap {
			get {
				return transMap;
			}
		}



	/// <summary>
	/// If the socket fails to open, Connect throws and the read thread is never queued. The
	/// connection passes itself as the work-item state, so ReadMessage's obj is this instance.
	/// </summary>
	internal RealRpcConnection(string address, int port, RpcConnectionPosition position, RpcConnectionType type)
	{
		this.remoteAddress = address;
		this.remotePort = port;
		this.position = position;
		this.type = type;
		proto = Connect(remoteAddress, remotePort);
		ThreadPool.QueueUserWorkItem(new WaitCallback(ReadMessage), this);
	}

		private TProtocol Connect (string address, int port)
		{
			UnityEngine.Debug.Log("------------------------------------connect "+address+":"+port+"----------------------------------------");
			APP.SendLog("------------------------------------connect "+address+":"+port+"----------------------------------------", APP.LogType.Log);
			 TSocket rpctransport = new TSocket(address, port);
			rpctransport.Open();
			 TBinaryProtocol binaryProtocol = new TBinaryProtocol (new BufferIOStreamTransport(rpctransport));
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

			// The counter lives in the manager and is shared by all connections, so seqids stay
			// distinct across links.
			int seqid = RpcConnectionManager.INSTANCE.GetSeqid ();
			RpcDuplexClientTransaction client = CreateClientTransaction (null,serviceMethodName,args,callback, seqid, reqType);
			try {
				client.SendRequest ();
			} catch (System.Exception e) {
				APP.SendLog("SendRequest----------" + e, APP.LogType.Error);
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
		/// After the loop the order matters. The handler sees the connection before Close. For a
		/// connection still in the manager's map, RemoveConnection then calls Close again (no
		/// effect once proto is null) and Destroy, which fails the pending calls because the link
		/// is no longer open.
		/// </summary>
		public void ReadMessage (Object obj)
		{
			RealRpcConnection conn=(RealRpcConnection) obj;
			try {
				// Process throws only when the link fails; that ends the loop, as Close does.
				while (proto!=null) { 
					try {

						processor.Process (conn);
					} catch (System.Exception e) {
						Debug.Log("Process " + e.Message);
						Logger.LogUI("Process "+e.Message);
						APP.SendLog("Process " + e.Message, APP.LogType.Error);
						break;
					}
				}
			} catch (System.Exception e) {
				UnityEngine.Debug.Log("Reading thread "+e.Message);
                UnityEngine.Debug.LogError(e);
				Logger.LogUI("Reading thread "+e);
				APP.SendLog("Reading thread "+e, APP.LogType.Error);
			}
			if (null != disconnectionEvent)
			{
				disconnectionEvent.Invoke(conn);
			}
			conn.Close ();
			RpcConnectionManager.INSTANCE.RemoveConnection (conn.RemoteAddress, conn.RemotePort);
			UnityEngine.Debug.Log(conn.RemoteAddress + ":" + conn.RemotePort + "------------------IO thread has dead");
			Logger.LogUI(conn.RemoteAddress + ":" + conn.RemotePort + "------------------IO thread has dead");
			APP.SendLog(conn.RemoteAddress + ":" + conn.RemotePort + "------------------IO thread has dead",APP.LogType.Error);
		}
		
		/// <summary>
		/// Take-and-remove: each entry is handed out once. A seqid with no entry returns null,
		/// since Hashtable's indexer yields null for an absent key.
		/// </summary>
		public RpcDuplexClientTransaction GetClientTransaction (int seqid)
		{
			RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction) transMap [seqid];
			transMap.Remove(seqid);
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
		
		/// <summary>
		/// Every request type is registered, SERVICE included, so a one-way call stays in transMap
		/// until a reply, the manager's timeout pass or Destroy takes it out. Registering before
		/// SendRequest lets a reply that arrives at once find its transaction. An Encode failure
		/// throws before anything is registered.
		/// </summary>
		protected RpcDuplexClientTransaction CreateClientTransaction (ExtendsMessage extMsg, String serviceMethodName, Object[] requestArgs,
            Action<RpcResult> callback, int seqid, byte reqType)
		{
			RpcRequest request = new RpcRequest ();
			request.ReqArgs = requestArgs;
			request.SeqId = seqid;
			request.ServiceMethodName = Utils.StringHashCode(serviceMethodName);
			request.RequestType = reqType;

			try {
				request.Encode ();
			} catch (System.Exception e) {
				
				APP.SendLog("CreateClientTransaction:" + e, APP.LogType.Error);
				throw e;
			}
			RpcDuplexClientTransaction clientTransaction = new RpcDuplexClientTransaction(request, callback, proto);
			transMap.Add(seqid,clientTransaction);
			UnityEngine.Debug.Log(seqid + " craeted");
			UnityEngine.Debug.Log(transMap.Count);
			APP.SendLog(seqid + " craeted   " + transMap.Count, APP.LogType.Error);
			return clientTransaction;
		}
		
		/// <summary>
		/// Closes the transport once and nulls proto. This ends ReadMessage's loop and makes IsOpen
		/// false; a second call does nothing.
		/// </summary>
		public void Close ()
		{	
			if (null != proto && null != proto.Transport) {
				proto.Transport.Close ();
				proto = null;
			}
		} 
		
		public void UpdateTimestamp() {
			this.aliveTime = Utils.CurrentTimeMillis();
		}
		
		/// <summary>
		/// Must follow Close. While the transport is still open it returns without touching
		/// transMap.
		/// </summary>
		public void Destroy ()
		{
			if (IsOpen) {
				return;
			}
				
			// Fails the pending calls of this connection. Only the entries walked are removed, so a
			// call added meanwhile is not dropped without an answer.
			IDictionaryEnumerator rospEnum = ((Hashtable)transMap.Clone()).GetEnumerator ();
			while (rospEnum.MoveNext()) { 
				RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction)rospEnum.Value;
				transMap.Remove(rospEnum.Key);
	
				try {
			
				RpcResponse response = RpcResponse.FromException (new DisconnectionException ("Destroy Rpc connection"), clientTransaction.Request.Body);
				clientTransaction.RecResponse (response);
				} catch (System.Exception e) {

					APP.SendLog("Destroy:" + e, APP.LogType.Error);
					UnityEngine.Debug.LogError(e.ToString());
				}
				
			}
		}

	}
}
