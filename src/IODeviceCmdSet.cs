/*
 * Sets an IO port to a state with a timeout, both kept in public fields, and appends them to the
 * base monitoring text.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;

using EVTAVAN.ARC.Engine;


namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class IODeviceCmdSet : IODeviceCmdBase
    {
        public IOPortStateEnum State;
        public int Timeout;

        public IODeviceCmdSet()
        {
        }
        public IODeviceCmdSet(string portFullName, IOPortStateEnum state, int timeout)
            : base(portFullName)
        {
            _CommandType = IODeviceCmdTypeEnum.Set;
            State = state;
            Timeout = timeout;
        }

        public override string  GetMonitoringMessage()
        {
 	        // The timeout is formatted with the invariant culture, so the text does not vary with
 	        // the machine's locale.
 	        return base.GetMonitoringMessage() + "  State: " + State.ToString() + "  Timeout: " + Timeout.ToString(CultureInfo.InvariantCulture);
        }
    }
}
