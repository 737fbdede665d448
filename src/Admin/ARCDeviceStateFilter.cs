/*
 * Extends the base device state with two timestamped counters, one for incoming data and one for
 * outgoing data. Their timestamps feed the latest-event query, and they are reset together with
 * the base counters.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCDeviceStateFilter : ARCDeviceState
    {
        public TimestampedValue<int> EventQuantityDataIn = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityDataOut = new TimestampedValue<int>();

        public override void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            // The base call assigns both out values first, so they are definitely assigned before
            // being passed by ref below.
            base.GetLatestEventTime(out lastEventTime, out lastEvent);

            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityDataIn.TimeStamp, "Data In");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityDataOut.TimeStamp, "Data Out");
        }

        public override void ClearCounters()
        {
            base.ClearCounters();

            EventQuantityDataIn.Reset();
            EventQuantityDataOut.Reset();
        }
    }
}
