using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine.Admin
{
    #region Admin Messages
    [Serializable()]
    public class ARCDevicesStateMsg : AdminMsgBase
    {
        public string ConfigurationID;
        public ARCDeviceStateCollection DeviceStateList;

        public ARCDevicesStateMsg()
        {
            AdminMsgType = AdminMsgEnum.ARCDevicesState;
        }
    }
    #endregion

    #region ARC Device State Classes
    [Serializable()]
    public class ARCDeviceStateCollection
    {
        /// <summary>
        /// Keys are device names. Add throws on a duplicate name, and the indexer throws on a
        /// missing one.
        /// </summary>
        Dictionary<string, ARCDeviceState> _List = new Dictionary<string, ARCDeviceState>();

        public ARCDeviceStateCollection()
        {
        }

        public void Add(string name, ARCDeviceState deviceState)
        {
            _List.Add(name, deviceState);
        }

        public bool ContainsKey(string key)
        {
            return _List.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _List.Remove(key);
        }


        public Dictionary<string, ARCDeviceState>.KeyCollection Keys
        {
            get
            {
                return _List.Keys;
            }
        }

        public Dictionary<string, ARCDeviceState>.ValueCollection Values
        {
            get
            {
                return _List.Values;
            }
        }

        public ARCDeviceState this[string key]
        {
            get
            {
                return _List[key];
            }
        }
    }

    [Serializable()]
    public class ARCDeviceState
    {
        #region Public Members

        /// <summary>
        /// Device Type which the Child device support.
        /// </summary>
        public PluginTypeEnum DeviceType;

        /// <summary>
        /// Status of Device Connection
        /// </summary>
        public bool Connected;

        /// <summary>
        /// Timestamp value when was the last time the counters were cleared.
        /// To be used to determine what messages to be counted.
        /// </summary>
        public DateTime ClearCountersTime;

        #endregion

        #region Storage for Counters and Messages

        /// <summary>
        /// Critical Error Messages storage - keeps the last alaram and its time
        /// </summary>
        public TimestampedMessage DeviceCriticalErrors = new TimestampedMessage();

        /// <summary>
        /// Count of WARNING messages of the device since last time counter was reset
        /// </summary>
        public TimestampedMessage DeviceWarnings = new TimestampedMessage();

        /// <summary>
        /// Count of INFO messages of the device since last time Counter was reset.
        /// </summary>
        public TimestampedMessage DeviceInfo = new TimestampedMessage();

        /// <summary>
        /// Version of the device
        /// </summary>
        public TimestampedVersion DeviceVersion = new TimestampedVersion();

        #endregion

        #region Storage for Properties and Related Constants
        /// <summary>
        /// To keep track of the values from child devices
        /// </summary>
        [NonSerialized]
        Dictionary<String, object> _Properties = new Dictionary<string, object>();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _Properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Property for CRITICAL Child Devices
        /// </summary>
        public const string PropChildCriticalName = "C";
        /// <summary>
        /// Property for WARNING Child Devices
        /// </summary>
        public const string PropChildWarningName = "W";
        /// <summary>
        /// Property for Info Message Info
        /// </summary>
        public const string PropChildInfoName = "I";

        /// <summary>
        /// Retrieve the property for the device
        /// </summary>
        /// <param name="name">Key Name for the Property</param>
        /// <returns>Object - which can be any object.</returns>
        public object GetProperty(string name)
        {
            object result = null;
            if (_Properties.ContainsKey(name))
                result = _Properties[name];
            return result;
        }

        /// <summary>
        /// Sets the property in its storage
        /// </summary>
        /// <param name="name">Key Name for the property</param>
        /// <param name="value">Value for the property</param>
        public void SetProperty(string name, object value)
        {
            if (_Properties.ContainsKey(name))
                _Properties[name] = value;
            else
                _Properties.Add(name, value);
        }

        /// <summary>
        /// Remove the Property from storage
        /// </summary>
        /// <param name="name">Key Name of the Property</param>
        public void RemoveProperty(string name)
        {
            if (_Properties.ContainsKey(name))
                _Properties.Remove(name);
        }
        #endregion

        /// <summary>
        /// Records the reset time in local time and clears all three message counters.
        /// DeviceVersion is not reset.
        /// </summary>
        public virtual void ClearCounters()
        {
            ClearCountersTime = DateTime.Now;
            DeviceCriticalErrors.Reset();
            DeviceWarnings.Reset();
            DeviceInfo.Reset();
        }

        /// <summary>
        /// Reports the most recent of the critical, warning, info and version timestamps. A tie
        /// keeps the earlier label, so "Critical" wins when all are equal.
        /// </summary>
        public virtual void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            lastEventTime = DeviceCriticalErrors.TimeStamp;
            lastEvent = "Critical";
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, DeviceWarnings.TimeStamp, "Warning");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, DeviceInfo.TimeStamp, "Info");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, DeviceVersion.TimeStamp, "Version");
        }

        protected static void UpdateLatestEventTime(ref DateTime lastestEventTime, ref string lastEvent, DateTime compareToEventTime, string eventString)
        {
            // Only a strictly later time replaces the current one.
            if (DateTime.Compare(compareToEventTime, lastestEventTime) > 0)
            {
                lastestEventTime = compareToEventTime;
                lastEvent = eventString;
            }
        }
    }

    [Serializable()]
    public class ARCDeviceStateIO : ARCDeviceState
    {
        public TimestampedValue<int> EventQuantityIOStateChanged = new TimestampedValue<int>();
        public TimestampedValue<int> EventQuantityIOStateChangedKO = new TimestampedValue<int>();

        /// <summary>
        /// Also takes the two IO event timestamps into account.
        /// </summary>
        public override void GetLatestEventTime(out DateTime lastEventTime, out string lastEvent)
        {
            base.GetLatestEventTime(out lastEventTime, out lastEvent);
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityIOStateChanged.TimeStamp, "IO State changed");
            UpdateLatestEventTime(ref lastEventTime, ref lastEvent, EventQuantityIOStateChangedKO.TimeStamp, "IO State changed KO");
        }

        /// <summary>
        /// Also clears the IO event counters.
        /// </summary>
        public override void ClearCounters()
        {
            base.ClearCounters();
            EventQuantityIOStateChanged.Reset();
            EventQuantityIOStateChangedKO.Reset();
        }

    }

    #endregion
}
