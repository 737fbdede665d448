using System;
using System.Xml;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base of the messages exchanged by synchronous RPC. Created as is, it carries no data and
    /// RPCType NotSet, which is how a server without RPC handler answers a request.
    /// </summary>
    [Serializable]
    public class RPCMsgBase
    {
        #region  member variables

        protected RPCMsgTypeEnum _Type;
        protected RPCTypeEnum _RPCType;

        #endregion

        #region  public properties

        public RPCMsgTypeEnum Type
        {
            get { return _Type; }
        }

        public RPCTypeEnum RPCType
        {
            get { return _RPCType; }
        }

        #endregion

        #region .. constructor

        /// <summary> Parameterless Constructor </summary>
        public RPCMsgBase()
        {
        }

        #endregion

        #region XML as text

        /// <summary>
        /// XmlDocument is not serializable, so subclasses keep their XML payload as text.
        /// </summary>
        protected static string SerializeXml(XmlDocument data)
        {
            if (data == null)
                return null;
            return data.OuterXml;
        }

        /// <summary>
        /// Parses the stored text into a new document; null when no XML was stored.
        /// </summary>
        protected static XmlDocument DeserializeXml(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);
            return doc;
        }

        #endregion
    }
}
