/*
 * Holds the same four start and stop counters, with their failure counterparts, as the PL module
 * state, on top of the base device state. GetLatestEventTime offers their timestamps, in the same
 * order, after the base result. ClearCounters resets them after the base counters.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCDeviceStateProdLine : ARCDeviceState
    {
        public TimestampedValue<int> EventQuantityStart = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStartKO = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStop = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopKO = new TimestampedValue<int>();

        public override void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            // This assigns both out values so that the ref calls below compile and have a starting
            // result to compare against.
            base.GetLatestEventTime(out lastEventTime, out lastEvent);

            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStart.TimeStamp, "Start");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartKO.TimeStamp, "Start KO");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStop.TimeStamp, "Stop");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopKO.TimeStamp, "Stop KO");
        }

        public override void ClearCounters()
        {
            // The base counters are cleared before the four production line counters.
            base.ClearCounters();

            EventQuantityStart.Reset();
            EventQuantityStartKO.Reset();
            EventQuantityStop.Reset();
            EventQuantityStopKO.Reset();
        }
    }
}
