/*
 * Wraps an XML payload passed from one client to another as an RPCMsgBase message of type
 * XmlClientToClient. It records the sender's name and numeric ID, a request ID and the destination
 * client's name. The document is held only as the text produced by SerializeXml, and Data runs
 * that text through DeserializeXml on each read.
 */
using System;
using System.Xml;
using System.Xml.Xsl;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class RPCXmlTCPClientToClientMsg : RPCMsgBase
    {
        #region  member variables

        private string _DataAsString;
        private string _ClientSourceName;
        private string _ClientDestinationName;
        /// <summary>
        /// The sender ID is unsigned while RequestID is a signed int, and both are stored exactly
        /// as passed.
        /// </summary>
        private uint _ClientSourceID;
        private int _RequestID;
        #endregion

        #region  public properties

        public XmlDocument Data
        {
            // Each read calls DeserializeXml again on the stored text instead of returning a
            // cached document.
            get { return DeserializeXml(_DataAsString); }
        }

        public string ClientSourceName
        {
            get { return _ClientSourceName; }
        }

        public string ClientDestinationName
        {
            get { return _ClientDestinationName; }
        }

        public uint ClientSourceID
        {
            get { return _ClientSourceID; }
        }

        public int RequestID
        {
            get { return _RequestID; }
        }


        #endregion

        #region .. constructor ToClient

        /// <summary> Parameterless Constructor </summary>	
        public RPCXmlTCPClientToClientMsg()
            : base()
        {
            // All other fields keep their defaults: null names and payload, and zero IDs.
            _Type = RPCMsgTypeEnum.XmlClientToClient;
        }

        /// <summary> Constructor for Remote Procedure Call So one client request control info/status from another </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlTCPClientToClientMsg(RPCTypeEnum rpcType, string clientSourceName,uint clientSourceID, int requestID, string clientDestinationName, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.XmlClientToClient;
            _RPCType = rpcType;
            _ClientSourceID = clientSourceID;
            _RequestID = requestID;
            _DataAsString = SerializeXml(data);
            _ClientSourceName = clientSourceName;
            _ClientDestinationName = clientDestinationName;
        }

        #endregion
    }
}
