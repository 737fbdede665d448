/*
 * Wraps an XML payload addressed to a production line, optionally narrowed to a module, as an
 * RPCMsgBase message of type XmlToPL. Both full constructors serialize the document to text with
 * SerializeXml, and Data returns the result of DeserializeXml on that text.
 */
using System;
using System.Xml;
using System.Xml.Xsl;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class RPCXmlTCPClientToPLMsg : RPCMsgBase
    {
        #region  member variables

        /// <summary>
        /// Text form of the payload, and the only copy of it this message keeps.
        /// </summary>
        private string _DataAsString;
        private string _PLName;
        private string _ModuleName;

        #endregion

        #region  public properties

        public XmlDocument Data
        {
            get { return DeserializeXml(_DataAsString); }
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

        #region .. constructor ToReader

        /// <summary> Parameterless Constructor </summary>	
        public RPCXmlTCPClientToPLMsg()
            : base()
        {
            // Sets only the type, so the line name, module name and payload stay null.
            _Type = RPCMsgTypeEnum.XmlToPL;
        }

        /// <summary> Constructor for Remote Procedure Call Get... </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlTCPClientToPLMsg(RPCTypeEnum rpcType, string productionLineName, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlToPL;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            // _ModuleName is not assigned here, so ModuleName returns null rather than an empty
            // string for messages built this way.
            _PLName = productionLineName;
        }

        // 2nd constructor including module name.
        public RPCXmlTCPClientToPLMsg(RPCTypeEnum rpcType, string productionLineName, string moduleName, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlToPL;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            _PLName = productionLineName;
            _ModuleName = moduleName;
        }

        #endregion
    }
}
