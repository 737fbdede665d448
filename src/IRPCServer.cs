using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
	#region RPC Messages

	/// <summary>
	/// Defines interface for servers that support RPC communication.
	/// </summary>
	public interface IRPCServer
	{
		/// <summary>
		/// Processes an RPC request.
		/// </summary>
		void ProcessRPCRequest(uint clientID, int requestID, RPCMsgBase requestMsg);
	}

	#endregion
}
