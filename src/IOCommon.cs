/*
 * Per-reader IO configuration records are grouped by port full name, each port key mapping to a
 * list of records. Add creates a port's list on first use and appends after that, and
 * RemoveUnitBinding takes out every record of one reader unit across all ports, dropping any port
 * whose list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
namespace EVTAVAN.ARC.Engine
{
    public class ReaderIOConfiguration
    {
        public UnitIOBindingTypeEnum UnitIOBindingType;
        public string ReaderUnitFullName = string.Empty;
        public string PortFullName;
        public string PortFullName2;
        public IOPortStateEnum State;
        public string Param1 = string.Empty;
        public string Param2 = string.Empty;
        public IOPortStateEnum State2;
        public IOPortStateEnum Start2State1;
        public string Start2Param1 = string.Empty;
        public string Start2Param2 = string.Empty;
        public IOPortStateEnum Start2State2;
        public IOPortStateEnum StopState1;
        public string StopParam1             = string.Empty;
        public string StopParam2 = string.Empty;
        public IOPortStateEnum StopState2;
        public int Timeout;
        public Timer TimerRef;
        public object SyncObject = new object();

    }

    public class IOBinding : List<ReaderIOConfiguration>
    {
    }

    [Serializable()]
    public class IOBindings : Dictionary<string, IOBinding>
    {
        public IOBindings()
        {}
        /// <summary>
        /// Dictionary implements ISerializable, so deserialization calls this constructor and it
        /// must pass the data on to the base.
        /// </summary>
        protected IOBindings(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Example: Add("P1", a) then Add("P1", b) leaves one key "P1" whose list holds a then b.
        /// </summary>
        public void Add(string portFullName, ReaderIOConfiguration ric)
        {
            if (ContainsKey(portFullName))
            {
                this[portFullName].Add(ric);
            }
            else
            {
                IOBinding b = new IOBinding();
                b.Add(ric);
                base.Add(portFullName, b);
            }
        }

        public void RemoveUnitBinding(string unitFullName)
        {
            // Each pass removes one match and then breaks out of both loops before either
            // enumerator moves again, because the list or dictionary just changed; the scan then
            // restarts, and a pass with no match ends it.
            bool step = true;
            while (step)
            {
                step = false;
                foreach (string key in Keys)
                {
                    IOBinding b = this[key];
                    foreach (ReaderIOConfiguration c in b)
                    {
                        if (c.ReaderUnitFullName == unitFullName)
                        {
                            b.Remove(c);
                            if (b.Count <= 0)
                                Remove(key);
                            step = true;
                            break;
                        }
                    }
                    if (step)
                        break;
                }
            }
        }
    }
}
