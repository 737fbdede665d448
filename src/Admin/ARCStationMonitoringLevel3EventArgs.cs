/*
 * Event data for a level-3 monitoring event. It holds a station, an element name, an event name, a
 * parameter string, a timestamp and an EventMode, all fixed by the constructor and readable only
 * through getters.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    public class ARCStationMonitoringLevel3EventArgs : EventArgs
    {
        private ARCStation _ArcStation;
        private string _ElementName;
        private string _EventName;
        private string _EventParameter;
        private DateTime _Timestamp;
        private EventMode _Mode;

        /// <summary>
        /// Arguments are stored as given, with no null checks, so subscribers must cope with null
        /// strings or a null station.
        /// </summary>
        public ARCStationMonitoringLevel3EventArgs(ARCStation arcStation, string elementName, string eventName, string eventParameter, DateTime timestamp, EventMode mode)
        {
            _ArcStation = arcStation;
            _ElementName = elementName;
            _EventName = eventName;
            _EventParameter = eventParameter;
            // The timestamp is whatever the caller passes in, because nothing here reads the
            // clock.
            _Timestamp = timestamp;
            _Mode = mode;
        }

        public ARCStation ArcStation
        {
            get
            {
                return _ArcStation;
            }
        }

        public string ElementName
        {
            get
            {
                return _ElementName;
            }
        }

        public string EventName
        {
            get
            {
                return _EventName;
            }
        }

        public string EventParameter
        {
            get
            {
                return _EventParameter;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return _Timestamp;
            }
        }

        public EventMode Mode
        {
            get
            {
                return _Mode;
            }
        }
    }
}
