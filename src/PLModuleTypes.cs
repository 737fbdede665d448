/*
 * A name-keyed set of module types that a production line offers for CreateModule; Add builds each
 * PLModuleType from its name and display name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class PLModuleTypes : Dictionary<string, PLModuleType>
    {
        protected PLModuleTypes(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public PLModuleTypes()
        {
        }

        public void Add(string name, string displayName)
        {
            base.Add(name, new PLModuleType(name, displayName));
        }
    }
}
