/*
 * Wraps a NetworkClient for a remote RFID reader process. Start connects to the ARC server; unit
 * state, tag reads and monitoring text go out as objects, and XML requests can be sent
 * synchronously either to the server or to a named client. Incoming objects are filtered to
 * RemoteReaderCmdBase, and only the ExecuteReaderCmd type is forwarded through OnReaderCmd.
 * Connection changes are re-raised with this instance as sender, and Dispose disposes the network
 * client.
 */
using System;
using System.Xml;

using EVTAVAN.ARC.Engine;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.RemoteRFIDReader
{
	public sealed class RemoteRFIDReaderClient : IDisposable
	{
		#region Fields
		string _Host;
		int _Port;

		NetworkClient _Client;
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
        public RemoteRFIDReaderClient()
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
		/// Objects of other types and any other command type are ignored; the handler runs on the
		/// thread the network client raises its event from.
		/// </summary>
		void Client_OnNetworkObjectReceived(object sender, NetworkObjectReceivedEventArgs e)
		{
			if (e.Obj is RemoteReaderCmdBase)
			{
				RemoteReaderCmdBase cmd = e.Obj as RemoteReaderCmdBase;
				switch (cmd.CmdType)
				{
					case RemoteReaderCmdTypeEnum.ExecuteReaderCmd:
						if (OnReaderCmd != null)
							OnReaderCmd(this, new ReaderCmdEventArgs((cmd as RemoteReaderCmdExecuteReaderCmd).ReaderCmd));
						break;
				}
			}
		}

		/// <summary>
		/// Returns SendFailed without sending when not connected; reply is set only when a reply is
		/// received and is of Xml type.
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
		/// Any outcome other than a Reply-typed XmlReaderToClient message is reported as
		/// ServerError, overriding SendRPC's own status, so a failed send or wait also comes back
		/// as ServerError with response null.
		/// </summary>
		public ESynchronousRPC SendXmlRPCToClient(XmlDocument request, string clientName, int timeoutMs, string moduleName, out XmlDocument response)
		{
			RPCMsgBase responseMsg;
			ESynchronousRPC result = _Client.SendRPC(new RPCXmlReaderToClientMsg(RPCTypeEnum.Request, clientName, request, "", moduleName), timeoutMs, out responseMsg);
			if ((result == ESynchronousRPC.ReplyReceived) &&
				(responseMsg.RPCType == RPCTypeEnum.Reply) &&
				(responseMsg.Type == RPCMsgTypeEnum.XmlReaderToClient))
				response = (responseMsg as RPCXmlReaderToClientMsg).Data;
			else
			{
				response = null;
				result = ESynchronousRPC.ServerError;
			}
			return result;
		}

        /// <summary>
        /// Host and Port are stored before connecting; the true flag is passed straight to
        /// NetworkClient.Start.
        /// </summary>
        public void Start(string host, int port)
		{
			_Host = host;
			_Port = port;
			_Client.Start(host, port, true);
		}

		public void Stop()
		{
			_Client.Stop();
		}
			
		public event EventHandler<ReaderCmdEventArgs> OnReaderCmd;
		public event EventHandler<NetworkConnectionStateChangedEventArgs> OnConnectionStateChanged;

		/// <summary>
		/// This send and GenerateUnitMessage skip the Connected check that the three methods after
		/// them use.
		/// </summary>
		public void SendTagReadMessage(string unitName, string data)
		{
			_Client.SendObject(new RemoteReaderMsgSendTagReadMsg(unitName, data));
		}

		public void GenerateUnitMessage(string unitName, ReaderUnitMsgTypeEnum msgType)
		{
			_Client.SendObject(new RemoteReaderMsgGenerateUnitMsg(unitName, msgType));
		}

		/// <summary>
		/// Nothing is sent while disconnected.
		/// </summary>
		public void UpdateUnitState(string unitName, ReaderUnitStateEnum state)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemoteReaderMsgUnitStateChanged(unitName, state));
		}

		public void UpdateReaderConnectionStatus(bool connected)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemoteReaderMsgReaderStateChanged(connected));
		}

		public void SendMonitoringMessage(string unitName, MonitoringMsgTypeEnum type, string message)
		{
			if (_Client.Connected)
				_Client.SendObject(new RemoteReaderMsgSendMonitoringMsg(unitName, type, message));
		}

		/// <summary>
		/// Releases the network client only when disposing is true.
		/// </summary>
		void Dispose(bool disposing)
		{
			if (disposing)
			{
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
