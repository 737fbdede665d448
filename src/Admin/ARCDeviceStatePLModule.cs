/*
 * Adds four timestamped counters to the base device state: start, failed start, stop and failed
 * stop. GetLatestEventTime lets the base fill in its own result, then passes each counter's
 * timestamp with a text label to UpdateLatestEventTime. ClearCounters resets the four counters
 * after the base reset.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCDeviceStatePLModule : ARCDeviceState
    {
        public TimestampedValue<int> EventQuantityStart = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStartKO = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStop = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopKO = new TimestampedValue<int>();

        public override void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            // This must come first because lastEventTime and lastEvent are out parameters and must
            // be assigned before they can be passed by ref.
            base.GetLatestEventTime(out lastEventTime, out lastEvent);

            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStart.TimeStamp, "Start");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartKO.TimeStamp, "Start KO");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStop.TimeStamp, "Stop");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopKO.TimeStamp, "Stop KO");
        }

        public override void ClearCounters()
        {
            // The base reset runs first, and the counters of this class follow.
            base.ClearCounters();

            EventQuantityStart.Reset();
            EventQuantityStartKO.Reset();
            EventQuantityStop.Reset();
            EventQuantityStopKO.Reset();
        }
    }
}
