/*
 * Wraps an XML payload sent to a named client as an RPCMsgBase message of type XmlReaderToClient.
 * The payload is tagged with a reader name and an optional module name. Constructors store the
 * document only as text from SerializeXml, and Data turns that text back through DeserializeXml.
 */
using System;
using System.Xml;
using System.Xml.Xsl;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class RPCXmlReaderToClientMsg : RPCMsgBase
    {
        #region  member variables

        /// <summary>
        /// Only the text form is kept, so edits made to a document returned by Data do not change
        /// it.
        /// </summary>
        private string _DataAsString;
        private string _ClientName;
        private string _ReaderName;
        private string _ModuleName;
        #endregion

        #region  public properties

        public XmlDocument Data
        {
            get { return DeserializeXml(_DataAsString); }
        }

        public string ClientName
        {
            get { return _ClientName; }
        }

        public string ReaderName
        {
            get { return _ReaderName; }
            // Unlike the other properties, the reader name can be replaced after construction.
            set { _ReaderName = value; }
        }

        public string ModuleName
        {
            get { return _ModuleName; }
        }

        #endregion

        #region .. constructor ToClient

        /// <summary> Parameterless Constructor </summary>	
        public RPCXmlReaderToClientMsg()
            : base()
        {
            // Only the type is set, so the payload and name fields stay null.
            _Type = RPCMsgTypeEnum.XmlReaderToClient;
        }

        /// <summary> Constructor for Remote Procedure Call Get... </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlReaderToClientMsg(RPCTypeEnum rpcType, string clientName, XmlDocument data, string readerName)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlReaderToClient;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            _ClientName = clientName;
            _ReaderName = readerName;
            // Set to an empty string rather than left null, so ModuleName is non-null for messages
            // built here.
            _ModuleName = string.Empty;
        }

        // Included module name in the constructor.
        public RPCXmlReaderToClientMsg(RPCTypeEnum rpcType, string clientName, XmlDocument data, string readerName, string moduleName)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlReaderToClient;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
            _ClientName = clientName;
            _ReaderName = readerName;
            _ModuleName = moduleName;
        }

        #endregion
    }
}
