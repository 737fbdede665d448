using System;
using System.Xml;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Plain XML RPC between a remote reader or production-line process and the engine.
    /// </summary>
    [Serializable]
    public class RPCXmlMsg : RPCMsgBase
    {
        #region  member variables

        /// <summary>
        /// Kept as text, since an XmlDocument field cannot be serialized.
        /// </summary>
        private string _DataAsString;

        #endregion

        #region  public properties

        public XmlDocument Data
        {
            // Parsed again on each read.
            get { return DeserializeXml(_DataAsString); }
        }

        #endregion

        #region .. constructor

        /// <summary> Parameterless Constructor </summary>
        public RPCXmlMsg()
            : base()
        {
            _Type = RPCMsgTypeEnum.Xml;
        }

        /// <summary> Constructor for Remote Procedure Call </summary>
        /// <param name="data"> Data to be transmitted. </param>
        public RPCXmlMsg(RPCTypeEnum rpcType, XmlDocument data)
            : base()
        {
            _Type = RPCMsgTypeEnum.Xml;
            _RPCType = rpcType;
            _DataAsString = SerializeXml(data);
        }

        #endregion
    }
}
