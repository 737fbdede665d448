/*
 * A serializable dictionary of ARCStation objects keyed by string, using the default key comparer,
 * which is case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCStations : Dictionary<string, ARCStation>
    {
        public ARCStations()
        {
        }

        #region Serializable

        /// <summary>
        /// Dictionary implements ISerializable, so this subclass needs this constructor to be
        /// deserialized.
        /// </summary>
        protected ARCStations(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
