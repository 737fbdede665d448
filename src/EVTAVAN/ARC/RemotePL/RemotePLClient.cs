/*
 * Wraps a NetworkClient so a remote production-line process can talk to the ARC server. Start
 * connects, and status, read and monitoring messages go out as objects. Two synchronous request
 * paths exist. Incoming objects arrive on the network client's event and are routed by command
 * type, either to the OnReaderCmd event or, for a module-check reply, into a shared field that
 * CheckModule waits on through an auto-reset event. Connection-state changes are re-raised with
 * this instance as sender, and Dispose closes the wait handle and disposes the network client.
 */
using System;
using System.Threading;
using System.Xml;

using EVTAVAN.ARC.Engine;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.RemotePL
{
	public sealed class RemotePLClient : IDisposable
	{
		#region Fields
		string _Host;
		int _Port;

		NetworkClient _Client;

		/// <summary>
		/// Handshake for CheckModule: the receive handler stores the reply in _GetModuleInfoCmd and
		/// signals this event, while the lock object lets only one CheckModule wait at a time so
		/// callers do not overwrite each other's pending reply.
		/// </summary>
		AutoResetEvent _GetModuleInfoEvent = new AutoResetEvent(false);
		object _GetModuleInfoSync = new object();
		RemotePLCmdCheckModuleResponse _GetModuleInfoCmd;
		#endregion Fields

		#region Properties
		public string Host
		{
			get
			{
				return _Host;
			}
		}

		public int Port
		{
			get
			{
				return _Port;
			}
		}

		public bool ARCConnected
		{
			get
			{
				return _Client.Connected;
			}
		}
        #endregion Properties

        #region Constructor
        public RemotePLClient()
		{
			_Client = new NetworkClient();

			_Client.OnNetworkObjectReceived += Client_OnNetworkObjectReceived;
			_Client.OnConnectionStateChanged += Client_OnConnectionStateChanged;
		}
		#endregion Constructor

		/// <summary>
		/// Re-raises with this wrapper as sender and a new event args object, so subscribers do not
		/// see the inner NetworkClient.
		/// </summary>
		void Client_OnConnectionStateChanged(object sender, NetworkConnectionStateChangedEventArgs e)
		{
			if (OnConnectionStateChanged != null)
				OnConnectionStateChanged(this, new NetworkConnectionStateChangedEventArgs(e.Connected));
		}

		/// <summary>
		/// Runs on the thread the network client raises its event from; objects that are not
		/// RemotePLCmdBase, and command types other than the three handled, are ignored.
		/// </summary>
		void Client_OnNetworkObjectReceived(object sender, NetworkObjectReceivedEventArgs e)
		{
			if (e.Obj is RemotePLCmdBase)
			{
				RemotePLCmdBase cmd = e.Obj as RemotePLCmdBase;
				switch (cmd.CmdType)
				{
					case RemotePLCmdTypeEnum.ExecuteReaderCmd:
						if (OnReaderCmd != null)
							OnReaderCmd(this, new PLCmdEventArgs((cmd as RemotePLCmdExecuteReaderCmd).ReaderCmd));
						break;
					case RemotePLCmdTypeEnum.ExecutePLModuleCmd:
						if (OnReaderCmd != null)
							OnReaderCmd(this, new PLCmdEventArgs((cmd as RemotePLCmdExecuteReaderCmd).ModuleCmd));
                        break;
					// Hands the reply to CheckModule instead of raising an event; a reply that
					// arrives while no caller waits stays stored until the next CheckModule clears
					// it before sending.
					case RemotePLCmdTypeEnum.RegisterModuleResponse:
						_GetModuleInfoCmd = cmd as RemotePLCmdCheckModuleResponse;
						_GetModuleInfoEvent.Set();
						break;
				}
			}
		}

		/// <summary>
		/// Returns SendFailed without sending when disconnected; reply stays null unless a reply
		/// arrives and is an Xml message, even when the result is ReplyReceived.
		/// </summary>
		public ESynchronousRPC SendRPCRequest(XmlDocument request, int timeoutMs, out XmlDocument reply)
		{
			reply = null;

			ESynchronousRPC res = ESynchronousRPC.SendFailed;
			if (_Client.Connected)
			{
				RPCMsgBase msg = null;
				res = _Client.SendRPC(new RPCXmlMsg(RPCTypeEnum.Request, request), timeoutMs, out msg);
				if ((res == ESynchronousRPC.ReplyReceived) && (msg.Type == RPCMsgTypeEnum.Xml))
					reply = (msg as RPCXmlMsg).Data;

			}
			return res;
		}

		public ESynchronousRPC SendXmlRPCToClient(XmlDocument request, string clientName, int timeoutMs, out XmlDocument response)
		{
			return SendXmlRPCToClient(request, clientName, timeoutMs, string.Empty, out response);
		}

		/// <summary>
		/// Unlike SendRPCRequest, this makes no connection check, and SendRPC's result is returned
		/// unchanged even when response is null because the reply had the wrong RPC or message
		/// type.
		/// </summary>
		public ESynchronousRPC SendXmlRPCToClient(XmlDocument request, string clientName, int timeoutMs, string moduleName, out XmlDocument response)
		{
			RPCMsgBase responseMsg;
			ESynchronousRPC result = _Client.SendRPC(new RPCXmlPLToClientMsg(RPCTypeEnum.Request, clientName, request, "", moduleName), timeoutMs, out responseMsg);
			if ((result == ESynchronousRPC.ReplyReceived) &&
				(responseMsg.RPCType == RPCTypeEnum.Reply) &&
				(responseMsg.Type == RPCMsgTypeEnum.XmlPLToClient))
				response = (responseMsg as RPCXmlPLToClientMsg).Data;
			else
			{
				response = null;
			}
			return result;
		}

		public void Start(string host, int port)
		{
			_Host = host;
			_Port = port;
			// Host and Port are recorded first so they reflect the latest Start call; the true
			// flag is passed straight to NetworkClient.Start.
			_Client.Start(host, port, true);
		}

		public void Stop()
		{
			_Client.Stop();
		}

		/// <summary>
		/// Returns false when disconnected, when no reply comes within 50000 ms, or when the reply
		/// names a different module; returns true only with the matching reply in info.
		/// </summary>
		public bool CheckModule(string name, out RemotePLCmdCheckModuleResponse info)
		{
			info = null;
			if (_Client.Connected)
			{
				lock (_GetModuleInfoSync)
				{
					// Clearing the field and resetting the event before sending discards a late
					// reply left over from an earlier timed-out call.
					_GetModuleInfoCmd = null;
					_GetModuleInfoEvent.Reset();
					_Client.SendObject(new RemotePLMsgCheckModule(name));
					if (_GetModuleInfoEvent.WaitOne(50000, false))
					{
						// A reply for another module fails the call; it is not retried.
						if (name == _GetModuleInfoCmd.ModuleName)
						{
							info = _GetModuleInfoCmd;
							_GetModuleInfoCmd = null;
							return true;
						}
					}
				}
			}
			return false;
		}

		public event EventHandler<PLCmdEventArgs> OnReaderCmd;
		public event EventHandler<NetworkConnectionStateChangedEventArgs> OnConnectionStateChanged;

		/// <summary>
		/// This send and the next two go straight to NetworkClient.SendObject without the Connected
		/// check that the status and monitoring methods below use.
		/// </summary>
		public void SendTagReadMessage(string unitName, string data)
		{
			_Client.SendObject(new RemotePLMsgSendTagReadMsg(unitName, data));
		}

		public void SendReadMessage(string unitName, PLModuleMsgBase msg)
		{
			_Client.SendObject(new RemotePLMsgSendReadMsg(unitName, msg));
		}

		public void GenerateUnitMessage(string unitName, PLModuleMsgTypeEnum msgType)
		{
			_Client.SendObject(new RemotePLMsgGenerateModuleMsg(unitName, msgType));
		}

		/// <summary>
		/// Nothing is sent while disconnected.
		/// </summary>
		public void UpdateUnitState(string unitName, PLModuleStateEnum state)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemotePLMsgModuleStateChanged(unitName, state));
		}

		public void UpdateReaderConnectionStatus(bool connected)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemotePLMsgReaderStateChanged(connected));
		}

		public void UpdateUnitDeviceConnectionStatus(string unitName, bool connected)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemotePLMsgModuleDeviceStateChanged(unitName, connected));
		}

		public void SendMonitoringMessage(string unitName, MonitoringMsgTypeEnum type, string message)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemotePLMsgSendMonitoringMsg(unitName, type, message));
		}

		public void FireProductionLineMsg(string unitName, ProductionLineClientRPCResponseMsg message)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemotePLFireProductionLineMsg(unitName, message));
		}

		/// <summary>
		/// Releases the wait handle and the network client, and only when disposing is true.
		/// </summary>
		void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_GetModuleInfoEvent != null)
					_GetModuleInfoEvent.Close();
				if (_Client != null)
					_Client.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
