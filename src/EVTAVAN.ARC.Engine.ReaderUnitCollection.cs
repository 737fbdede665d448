/*
 * Serializable dictionary of ReaderUnitBase objects keyed by string; the protected constructor
 * lets deserialization rebuild its entries.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class ReaderUnitCollection : Dictionary<string, ReaderUnitBase>
    {
        public ReaderUnitCollection() : base() { }
        protected ReaderUnitCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
