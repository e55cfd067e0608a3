/*
 * Reads one binary frame per call from a connection's protocol, decodes it into an RpcBody and
 * routes it by message type. Requests from the peer (CALL and SERVICE) are looked up in the
 * connection's dispatcher by their integer method key and handed to a new server transaction.
 * Replies (REPLY and EXCEPT) are matched by seqid to the pending client transaction, which
 * GetClientTransaction also removes from the connection's map. The connections' read loops call
 * Process over and over, one frame per call.
 */
using System;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using GALNONIX.Rpc.Util;
using Thrift;
using Thrift.Protocol;

namespace GALNONIX.Rpc.Tcp {
	public class DuplexProcessor : TProcessor
	{ 

		public DuplexProcessor()
		{ 
		}

		/// <summary>
		/// The protocol-pair overload of TProcessor is not used. Dispatch needs the connection for
		/// its dispatcher and transaction map, so only Process(RpcConnection) works.
		/// </summary>
		public bool Process(TProtocol protin, TProtocol protout)
		{
			throw new System.NotSupportedException();
		}

		public bool Process (RpcConnection conn)
		{
			TProtocol iprot = conn.Proto;
			// Blocks until a full binary frame has been read. A failed read (the link closed or
			// dropped, or proto is null) is thrown to the reading loop, which ends the connection.
			byte[] frame = iprot.ReadBinary ();

			// Errors from decoding or dispatching one frame are logged and swallowed here, so a
			// bad frame does not end the read loop; only a failed read escapes to the caller.
			try {
				RpcBody body = RpcBody.FromBuffer (frame);
				APP.SendLog("Process--------" + body.Head.Type, APP.LogType.Error);

                switch (body.Head.Type) {
					case MessageType.CALL:
					case MessageType.SERVICE:
						{
                            ServiceDispatcher serviceDispatcher = conn.Dispatcher;

							// The method name travels as an integer key, the one
							// CreateClientTransaction builds with Utils.StringHashCode, so the
							// registered service must be found under that same key.
							int key = body.Head.ServiceMethodName;
							
                            Service service = serviceDispatcher.GetService(key);
                            UnityEngine.Debug.Log("--------" + service);
                            Logger.LogUI("--------" + service);
                            if (service != null)
							{ 
								RpcDuplexTransaction trans = (RpcDuplexTransaction)conn.CreateServerTransaction (service.Method, service.Obj);
								trans.RecRequest (body);
							}
							else {
								UnityEngine.Debug.LogError("can not find service for num " + key);
								Logger.LogUI("can not find service for num " + key);
							}
							break;
						}
                    case MessageType.REPLY:
                    case MessageType.EXCEPT:
                        UnityEngine.Debug.Log(" Has read a message. seq " + body.Head.Seqid);

						Logger.LogUI(" Has read a message. seq " + body.Head.Seqid);
                        // The lookup also removes the entry. A second reply with the same seqid,
                        // or a reply for a call already failed by timeout or Destroy, therefore
                        // lands in the null branch below.
                        RpcDuplexTransaction transaction = conn.GetClientTransaction(body.Head.Seqid);
                        if (transaction == null)
                        {
                            UnityEngine.Debug.LogError("Can't find the transaction with seqid " + body.Head.Seqid);

							Logger.LogUI("Can't find the transaction with seqid " + body.Head.Seqid);
                            break;
                        }
                        transaction.RecResponse(body);
                        break;

                    // CALLBACK frames are read and then dropped.
                    case MessageType.CALLBACK:
                             
                            break;

                    default: 
						Logger.LogUI("Unknow message type");
						UnityEngine.Debug.LogError("Unknow message type");
						break;
				}
			} catch (System.Exception e) {
				UnityEngine.Debug.LogError(e.StackTrace);
				UnityEngine.Debug.LogError(e);
				Logger.LogUI("Process" + e);
			}

			return true;
		}
	}
}
