using System;
using System.Runtime.Serialization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Error raised by the engine. Its message may carry the &lt;ArcError&gt; form that
    /// BaseRoutine.GetStringCheck reads.
    /// </summary>
    [Serializable]
    public class ArcException : ApplicationException
    {
        protected ArcException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        public ArcException()
        {
        }
        public ArcException(string message) : base(message)
        {
        }
        public ArcException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
