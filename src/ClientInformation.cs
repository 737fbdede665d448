/*
 * Abstract base for a client system that saves container IDs to SQL and sends REST requests. A
 * subclass builds the request in CreateClientRequestMessage and handles the answer in the two
 * callbacks. SendClientRequestAsync builds that request and passes it, together with this
 * instance, to a request handler that is created on first use. The SQL manager and transaction are
 * kept in public fields so subclasses can reach them.
 */
using EVTAVAN.ARC.Engine.Models;
using EVTAVAN.ARC.Engine.ServiceCommunications;
using RestSharp;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// REST side of a client system. The subclass a caller gives builds the request and handles
    /// the answer; SendClientRequestAsync sends it through the request handler.
    /// </summary>
    public abstract class ClientInformation : IClientInformation
    {
        private RestSharpRequestHandler _requestHandler;
        public SqlManager _mSQL;
        public SqlTransaction _sqlTransaction;
        private RestSharpConnectionModel _restSharpConnectionModel;
        /// <summary>
        /// The handler is built on first access from the connection model. When the two-argument
        /// constructor was used, that model is still null at this point.
        /// </summary>
        public RestSharpRequestHandler RestSharpRequestHandler
        {
            get
            {
                if (_requestHandler == null)
                {
                    _requestHandler = new RestSharpRequestHandler(_restSharpConnectionModel);
                }

                return _requestHandler;
            }
        }

        public ClientInformation(SqlManager mSQL, SqlTransaction sqlTransaction)
        {
            _mSQL = mSQL;
            _sqlTransaction = sqlTransaction;
        }


        public ClientInformation(SqlManager mSQL, SqlTransaction sqlTransaction, RestSharpConnectionModel restSharpConnectionModel)
        {
            _mSQL = mSQL;
            _sqlTransaction = sqlTransaction;
            _restSharpConnectionModel = restSharpConnectionModel;
        }

        /// <summary>
        /// Normalizes cntid according to clientModel.CNTTYP, then inserts one row inside the given
        /// transaction. It uses the passed mSQL, not the _mSQL field. On failure it throws
        /// ArcException, and the message carries the original cntid.
        /// </summary>
        public void InsertAdcSNListInDatabaseV2(SqlManager mSQL, SqlTransaction transaction, string cntid, IClientInformationModel clientModel)
        {
            var convertedCntid = cntid;
            switch (clientModel.CNTTYP)
            {
                case "EDMC":
                    break;
                case "GTIN-64":
                case "GTIN":
                case "SGTIN-96":
                case "GTIN-96":
                    // Strips the GTIN prefix so only the serial is stored: "(01)" plus 14 digits
                    // ends at index 18, so "(01)12345678901234(21)ABC" becomes "ABC". EDMC and
                    // unlisted types are stored unchanged.
                    if (convertedCntid.Length > 18)
                    {
                        if ((convertedCntid.Substring(0, 4) == "(01)") && (convertedCntid.Substring(18, 4) == "(21)"))
                            convertedCntid = convertedCntid.Substring(22);
                    }
                    break;
                case "SSCC":
                case "SSCC-96":
                    // For an SSCC, "(00)" followed by 18 digits keeps just those 18 digits.
                    if (convertedCntid.Length > 18)
                    {
                        if (convertedCntid.Substring(0, 4) == "(00)")
                            convertedCntid = convertedCntid.Substring(4);
                    }
                    break;
            }

            // STAID is always "01" here, and the three order fields are inserted as empty strings.
            SqlParameter[] parametersArray = new SqlParameter[6]{
                BaseRoutine.CreateSQLParam("@ID", SqlDbType.BigInt, 8, clientModel.ID),
                BaseRoutine.CreateSQLParam("@STAID", SqlDbType.VarChar, 10, "01"),
                BaseRoutine.CreateSQLParam("@CNTID",SqlDbType.VarChar, 50,convertedCntid),
                BaseRoutine.CreateSQLParam("ORDTYP",SqlDbType.VarChar, 6,""),
                BaseRoutine.CreateSQLParam("ORDID", SqlDbType.VarChar, 24,""),
                BaseRoutine.CreateSQLParam("ORDLINID",SqlDbType.VarChar, 10,"")
            };

            var sqlFetchEtigResult = mSQL.ExecuteNonQuery(clientModel.InsertadcSNListSqlString, parametersArray, transaction, CommandType.Text);
            if (!sqlFetchEtigResult.IsSuccess)
                throw new ArcException("Insert Errpr from CNTID " + cntid + " : " + sqlFetchEtigResult.ErrorMessageMini);
        }

        /// <summary>
        /// The request size goes only to CreateClientRequestMessage. ExecuteAsync is not awaited
        /// here.
        /// </summary>
        public virtual void SendClientRequestAsync(int parIntRequestSize)
        {
            RestSharpRequestHandler.ExecuteAsync(CreateClientRequestMessage(parIntRequestSize), this);
        }

        public abstract void AsyncReqSuccessCallback(IRestResponse restResponse);

        public abstract void AsyncReqFailCallback(string failMessage);

        public abstract IRestRequest CreateClientRequestMessage(int parIntRequestSize);
    }
}
