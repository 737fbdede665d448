/*
 * Contract for building and sending a REST request sized by an integer, getting its outcome
 * through a success callback or a failure callback, and inserting an AdcSNList inside a
 * caller-supplied SQL transaction.
 */
using System.Xml.Serialization;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
	public interface IClientInformation
	{
		void SendClientRequestAsync(int parIntRequestSize);
		void AsyncReqSuccessCallback(RestSharp.IRestResponse restResponse);
		void AsyncReqFailCallback(string failMessage);

		void InsertAdcSNListInDatabaseV2(SqlManager mSQL, System.Data.SqlClient.SqlTransaction transaction, string cntid, Models.IClientInformationModel clientInformationModel);
		RestSharp.IRestRequest CreateClientRequestMessage(int parIntRequestSize);
	}
}
