/*
 * Resets one IO port given by its full name; only the one-argument constructor sets the Reset
 * command type.
 */
using System;
using System.Xml.Serialization;

using EVTAVAN.ARC.Engine;


namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class IODeviceCmdReset : IODeviceCmdBase
    {
        public IODeviceCmdReset()
        {
        }
        public IODeviceCmdReset(string portFullName)
            : base(portFullName)
        {
            _CommandType = IODeviceCmdTypeEnum.Reset;
        }
    }
}
