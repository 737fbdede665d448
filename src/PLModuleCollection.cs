/*
 * A serializable dictionary of modules keyed by module ID string.
 */
using System;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class PLModuleCollection : Dictionary<string /*module ID*/ ,PLModuleBase>
    {
        public PLModuleCollection()
        {
        }

        /// <summary>
        /// Lets deserialization rebuild the dictionary's entries from the serialization info.
        /// </summary>
        protected PLModuleCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
