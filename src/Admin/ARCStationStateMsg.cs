/*
 * Serializable admin message with the state of an ARC station. Watchdog holds the process,
 * connection and version status of the watchdog, the updater and the engine. Engine holds declared
 * and connected device counts, critical error messages and versions. Both parts are created along
 * with the message, the constructor fixes AdminMsgType to ARCStationState, and GetLastEventTime
 * reduces the timestamps to the newest one.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    #region ARCStationStateMsg
    [Serializable]
    public class ARCStationStateMsg : AdminMsgBase
    {
        #region ATTRIBUTES

        /// <summary>
        /// Field initializers create both parts, so Watchdog and Engine are non-null on any
        /// instance built by a constructor; GetLastEventTime relies on that when it dereferences
        /// them.
        /// </summary>
        public watchdogSate Watchdog = new watchdogSate();
        public EngineState  Engine   = new EngineState();
        #endregion

        #region CONSTRUCTOR
        public ARCStationStateMsg()
        {
            AdminMsgType = AdminMsgEnum.ARCStationState;
        }
        #endregion

        #region PUBLIC METHODS
        public DateTime GetLastEventTime()
        {
            // Starts from the watchdog process status stamp and keeps the maximum over fifteen
            // more: the other watchdog stamps, the connected-count stamps,
            // ClearErrorCriticalCounterTime and three of the critical error stamps.
            DateTime lastDt = Watchdog.WatchdogProcessStatus.TimeStamp;
            DateTime[] dts = new DateTime[]{Watchdog.WatchdogVersion.TimeStamp,            Watchdog.UpdaterConnectionStatus.TimeStamp, 
                                            Watchdog.UpdaterProcessStatus.TimeStamp,       Watchdog.UpdaterVersion.TimeStamp,
                                            Watchdog.EngineConnectionStatus.TimeStamp,     Watchdog.EngineProcessStatus.TimeStamp,
                                            Watchdog.EngineVersion.TimeStamp,              this.Engine.ReadersQuantityConnected.TimeStamp, 
                                            this.Engine.ProdLinesQuantityConnected.TimeStamp, this.Engine.IOsQuantityConnected.TimeStamp, 
                                            this.Engine.ClientsQuantityConnected.TimeStamp,   this.Engine.ClearErrorCriticalCounterTime,
                                            this.Engine.ReadersQuantityErrorsCritical.TimeStamp, this.Engine.IOsQuantityErrorsCritical.TimeStamp,
                                            this.Engine.ClientsQuantityErrorsCritical.TimeStamp};
            foreach (DateTime dt in dts)
            {
                // The strict greater-than keeps the earlier candidate on a tie. For stamps of
                // 10:00, 10:05 and 10:05 the result is 10:05, taken from the first of the two. A
                // DateTime never set holds DateTime.MinValue, which loses to any later time.
                if (dt > lastDt)
                    lastDt = dt;
            }
            return lastDt;
        }
        #endregion

        #region SUBCLASSES
        /// <summary>
        /// Plain public fields; each status is paired with its timestamp through TimestampedValue,
        /// while the ports are bare ints without a timestamp.
        /// </summary>
        [Serializable]
        public class watchdogSate
        {
            public TimestampedValue<Status> WatchdogProcessStatus = new TimestampedValue<Status>();
            public TimestampedVersion       WatchdogVersion = new TimestampedVersion();

            public int                       UpdaterPort;
            public TimestampedValue<Status>  UpdaterConnectionStatus = new TimestampedValue<Status>();
            public TimestampedValue<Status>  UpdaterProcessStatus = new TimestampedValue<Status>();
            public TimestampedVersion        UpdaterVersion = new TimestampedVersion();

            public int                       EnginePort;
            public TimestampedValue<Status>  EngineConnectionStatus = new TimestampedValue<Status>();
            public TimestampedValue<Status>  EngineProcessStatus = new TimestampedValue<Status>();
            public TimestampedVersion        EngineVersion = new TimestampedVersion();
        }

        /// <summary>
        /// Declared counts are bare ints, while connected counts carry a timestamp;
        /// ClientsQuantityMonitored is a bare int as well.
        /// </summary>
        [Serializable]
        public class EngineState
        {
            public int                       ReadersQuantityDeclared;
            public TimestampedValue<int>     ReadersQuantityConnected = new TimestampedValue<int>();

            public int                       ProdLinesQuantityDeclared;
            public TimestampedValue<int>     ProdLinesQuantityConnected = new TimestampedValue<int>();

            public int                       IOsQuantityDeclared;
            public TimestampedValue<int>     IOsQuantityConnected = new TimestampedValue<int>();

            public int                       ClientsQuantityDeclared;
            public TimestampedValue<int>     ClientsQuantityConnected = new TimestampedValue<int>();
            public int                       ClientsQuantityMonitored;

            /// <summary>
            /// A bare DateTime, so it holds DateTime.MinValue until it is assigned.
            /// </summary>
            public DateTime                  ClearErrorCriticalCounterTime;
            public TimestampedMessage        ReadersQuantityErrorsCritical = new TimestampedMessage();
            public TimestampedMessage        ProdLinesQuantityErrorsCritical = new TimestampedMessage();
            public TimestampedMessage        IOsQuantityErrorsCritical = new TimestampedMessage();
            public TimestampedMessage        ClientsQuantityErrorsCritical = new TimestampedMessage();


            /// <summary>
            /// This EngineVersion is separate from Watchdog.EngineVersion, and only the watchdog
            /// one is read by GetLastEventTime. EngineVersionCommon has the TimestampedVersion type
            /// that VersionCommon.GetVersionCommon returns.
            /// </summary>
            public TimestampedVersion        EngineVersion = new TimestampedVersion();
            public TimestampedVersion        EngineVersionCommon = new TimestampedVersion();
        }
        #endregion
    }
    #endregion
}
