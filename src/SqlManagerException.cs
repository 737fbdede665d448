/*
 * Exception derived from ApplicationException, with an empty, a message and a protected
 * serialization constructor for rebuilding it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class SqlManagerException : ApplicationException
    {
        protected SqlManagerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        public SqlManagerException()
        {
        }
        public SqlManagerException(string message) : base(message)
        {
        }
    }
}
