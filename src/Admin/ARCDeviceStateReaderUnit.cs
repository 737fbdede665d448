/*
 * Adds nine timestamped counters to the base device state: read and write start and stop events,
 * each with a failure counterpart, plus a data counter. GetLatestEventTime starts from the base
 * result and offers every counter's timestamp with a text label to UpdateLatestEventTime.
 * ClearCounters resets all nine after the base reset.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCDeviceStateReaderUnit : ARCDeviceState
    {
        public TimestampedValue<int> EventQuantityData = new TimestampedValue<int>();           //Datenquantität von einem einzelnen Lesegerät (Data)
        public TimestampedValue<int> EventQuantityStartRead = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStartReadKO = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopRead = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopReadKO = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStartWrite = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStartWriteKO = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopWrite = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityStopWriteKO = new TimestampedValue<int>();

        public override void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            // The base result seeds both out values, so they are assigned before the ref calls.
            base.GetLatestEventTime(out lastEventTime, out lastEvent);

            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartRead.TimeStamp, "Start Read");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartReadKO.TimeStamp, "Start Read KO");

            // The Data timestamp is offered between the start read pair and the stop read pair,
            // not in field order. Any counter added later needs its own UpdateLatestEventTime call
            // here.
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityData.TimeStamp, "Data");

            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopRead.TimeStamp, "Stop Read");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopReadKO.TimeStamp, "Stop Read KO");

            // The write counters come last. Each KO variant is passed with its own label, so a
            // failure can be reported as the latest event.
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartWrite.TimeStamp, "Start Write");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStartWriteKO.TimeStamp, "Start Write KO");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopWrite.TimeStamp, "Stop Write");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityStopWriteKO.TimeStamp, "Stop Write KO");
        }

        public override void ClearCounters()
        {
            base.ClearCounters();

            // All nine counters are reset here, Data included. A new counter must be added both
            // here and in GetLatestEventTime.
            EventQuantityData.Reset();
            EventQuantityStartRead.Reset();
            EventQuantityStartReadKO.Reset();
            EventQuantityStopRead.Reset();
            EventQuantityStopReadKO.Reset();
            EventQuantityStartWrite.Reset();
            EventQuantityStartWriteKO.Reset();
            EventQuantityStopWrite.Reset();
            EventQuantityStopWriteKO.Reset();
        }
    }
}
