using System;
using System.Xml;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// XML RPC between a production line (or one of its modules) and a named client; the
    /// production-line twin of RPCXmlReaderToClientMsg.
    /// </summary>
    [Serializable]
    public class RPCXmlPLToClientMsg : RPCMsgBase
    {
        #region  member variables

        /// <summary>
        /// Held as text because XmlDocument is not serializable.
        /// </summary>
        private string _DataAsString;
        private string _ClientName;
        private string _PLName;
        private string _ModuleName;

        #endregion

        #region  public properties

        public XmlDocument Data
        {
            // Parsed again on each read; changes to the result are not kept.
            get { return DeserializeXml(_DataAsString); }
        }

        public string ClientName
        {
            get { return _ClientName; }
        }

        public string PLName
        {
            get { return _PLName; }
        }

        public string ModuleName
        {
            get { return _ModuleName; }
        }

        #endregion

        #region .. constructor ToClient

        /// <summary> Parameterless Constructor </summary>
        public RPCXmlPLToClientMsg()
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlPLToClient;
        }

        /// <summary> Constructor for Remote Procedure Call between a production line and a client </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlPLToClientMsg(RPCTypeEnum rpcType, string clientName, XmlDocument data, string plName, string moduleName)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlPLToClient;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            _ClientName = clientName;
            _PLName = plName;
            _ModuleName = moduleName;
        }

        #endregion
    }
}
