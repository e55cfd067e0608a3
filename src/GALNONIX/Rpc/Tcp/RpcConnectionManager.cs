/*
 * Process-wide registry of connections keyed by "address:port", reached through the INSTANCE
 * singleton. GetConnection creates a TCP or UDP connection on first request and returns the same
 * object afterwards; RemoveConnection drops it and fails its pending calls. A one-shot timer runs
 * TimeoutTransactionDetector, which walks every connection's transaction map, fails calls older
 * than maxTransactionTime and then re-arms itself. GetSeqid supplies the request ids used by both
 * connection types.
 */
using System;
using System.Collections;
using System.Threading;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Tcp.Exception;
using GALNONIX.Rpc.Util;

namespace GALNONIX.Rpc.Tcp {
	public class RpcConnectionManager
	{
		
		public static RpcConnectionManager INSTANCE = new RpcConnectionManager ();
		private static int seqid = 0;
		private static Hashtable connsStubs = Hashtable.Synchronized (new Hashtable ());
		
		private static long maxIdleTimeMS = 480000;
		/// <summary>
		/// Milliseconds a client call may wait before the detector fails it; also the delay between
		/// detector passes.
		/// </summary>
		private static long maxTransactionTime = 60000;
		
		private static System.Threading.Timer idleConn ;
		private static System.Threading.Timer tranTimeout ;

		
		/// <summary>
		/// Works on clones of the connection and transaction tables, so entries added or removed by
		/// other threads during a pass do not break enumeration. Example: a call started at 1000 ms
		/// and checked at 62000 ms has waited 61000 &gt; 60000 and is failed with
		/// TransactionTimeoutException. At exactly 60000 it survives until the next pass.
		/// </summary>
		private void TimeoutTransactionDetector (Object obj)
		{
			try{
			long currentTime = Utils.CurrentTimeMillis ();
			UnityEngine.Debug.Log ("Detect timeout transaction ...");
			
			IDictionaryEnumerator cssEnum = ((Hashtable)connsStubs.Clone()).GetEnumerator ();
			while (cssEnum.MoveNext()) {
				RpcConnection conn = (RpcConnection)cssEnum.Value;
	
				Hashtable transactions = conn.TransMap;

				UnityEngine.Debug.Log(transactions.Count + "----trans size befor");
				IDictionaryEnumerator transEnum = ((Hashtable)transactions.Clone()).GetEnumerator ();
				
				ArrayList removeTrans = new ArrayList ();
				
				while (transEnum.MoveNext()) { 
					
					RpcDuplexClientTransaction clientTransaction = (RpcDuplexClientTransaction)transEnum.Value;
					
					if ((currentTime - clientTransaction.StartTime) > maxTransactionTime) {
						removeTrans.Add(clientTransaction);
					}
				}
				
				// The entry is removed before RecResponse, so a real reply that arrives later
				// finds nothing in DuplexProcessor.
				foreach (RpcDuplexClientTransaction clientTransaction in removeTrans) { 
					
					RpcRequest req = clientTransaction.Request;
					transactions.Remove (req.Body.Head.Seqid);
					if (null != req && null != req.Body) {
						RpcResponse response = RpcResponse.FromException (new TransactionTimeoutException (""), req.Body);
						clientTransaction.RecResponse (response); 
					}
					UnityEngine.Debug.Log(String.Format("Transaction {0} {1} is timeout", req.Body.Head.ServiceMethodName,req.Body.Head.Seqid));
				}
				UnityEngine.Debug.Log (transactions.Count + "----trans size after");
			}
			}
			catch(System.Exception e){
				UnityEngine.Debug.LogError("TimeoutTransactionDetector:" + e.ToString());

				APP.SendLog("TimeoutTransactionDetector:" + e.ToString(), APP.LogType.Error);
			}
			finally {
			// A one-shot timer is rebuilt after each pass, also after one that threw.
			tranTimeout.Dispose();
				tranTimeout = null;
				tranTimeout = new System.Threading.Timer(new TimerCallback(this.TimeoutTransactionDetector), null,
				RpcConnectionManager.maxTransactionTime, 0);
			}
		}
		
		private RpcConnectionManager ()
		{
			tranTimeout = new System.Threading.Timer (new TimerCallback (this.TimeoutTransactionDetector), null,
				RpcConnectionManager.maxTransactionTime, 0);
		}

		/// <summary>
		/// An unknown key returns quietly. Close comes before Destroy because Destroy returns early
		/// while the transport is open.
		/// </summary>
		public void RemoveConnection (String address, int port)
		{
			Object obj  = connsStubs [address + ":" + port];
			if (null == obj) {
				return;
			}

			RpcConnection conn = (RpcConnection)obj;
			connsStubs.Remove (address + ":" + port);
			conn.Close ();
			conn.Destroy (); 
			
			
		}
		
		public RpcConnection GetConnection (String address, int port, RpcConnectionType type) 
		{ lock (this) {
				string key = address + ":" + port;
				RpcConnection conn = (RpcConnection)connsStubs [key];
				if (conn == null) {
					// SIMPLEX, DUPLEX and TCP_NONBLOCK use TCP; every other type, UNKNOW included,
					// opens UDP.
					if (type==RpcConnectionType.SIMPLEX || type==RpcConnectionType.DUPLEX || type==RpcConnectionType.TCP_NONBLOCK) {
						conn = new RealRpcConnection (address, port, RpcConnectionPosition.CLIENT, type);

					} else {

						conn = new GALNONIX.Rpc.Udp.UdpRealRpcConnection (address, port, RpcConnectionPosition.CLIENT, type);

					}
					connsStubs.Add (key, conn);
                    UnityEngine.Debug.Log(String.Format("new connection ,address {0} port {1}", address, port));
				}
				return conn;
			}
		}

        /// <summary>
        /// Interlocked.Increment keeps ids distinct when the caller threads of several connections
        /// ask at once.
        /// </summary>
        public int GetSeqid()
        {
            return Math.Abs(Interlocked.Increment(ref seqid));
        }
	}
}
