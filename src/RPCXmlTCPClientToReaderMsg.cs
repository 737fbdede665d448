/*
 * Wraps an XML payload addressed to a named reader, with an optional unit name, as an RPCMsgBase
 * message of type XmlToReader. The document is stored as the text from SerializeXml, and Data
 * hands back the result of DeserializeXml on that text at every read.
 */
using System;
using System.Xml;
using System.Xml.Xsl;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class RPCXmlTCPClientToReaderMsg : RPCMsgBase
    {
        #region  member variables

        private string _DataAsString;
        private string _ReaderName;
        private string _UnitName;

        #endregion

        #region  public properties

        public XmlDocument Data
        {
            get { return DeserializeXml(_DataAsString); }
        }

        public string ReaderName
        {
            get { return _ReaderName; }
        }

        public string UnitName
        {
            get { return _UnitName; }
        }

        #endregion

        #region .. constructor ToReader

        /// <summary> Parameterless Constructor </summary>	
        public RPCXmlTCPClientToReaderMsg()
            : base()
        {
            // Only the type is set, so the reader name, unit name and payload remain null.
            _Type = RPCMsgTypeEnum.XmlToReader;
        }

        /// <summary> Constructor for Remote Procedure Call Get... </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlTCPClientToReaderMsg(RPCTypeEnum rpcType, string readerName, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlToReader;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            // _UnitName stays null here, so code reading UnitName must handle null for messages
            // not built with the unit constructor.
            _ReaderName = readerName;
        }

        // Constructor for UnitBased Lines
        public RPCXmlTCPClientToReaderMsg(RPCTypeEnum rpcType, string readerName, string unitName, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlToReader;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            _ReaderName = readerName;
            // Differs from the constructor above only by also recording the unit name.
            _UnitName = unitName;
        }

        #endregion
    }
}
