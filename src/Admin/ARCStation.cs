/*
 * Tracks one remote station for the admin screens: it polls the station, caches the state, device
 * and configuration messages it gets back, and draws them into list rows and rich-text boxes.
 * Monitoring is a chain of actions and states: ping the station, open a watchdog connection and
 * wait for its hello, then ask for station state again and again. A ten-second one-shot timer
 * guards each network request, and a periodic tick timer restarts the chain after a failure or a
 * stall. Network handlers replace the cached messages under separate lock objects, which callers
 * also reach through the Sync properties. A second client connects to the engine port and
 * subscribes to per-device events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine.Admin
{
    /// <summary>
    /// Owns two NetworkClient objects, a tick timer, a timeout timer, a Ping and two wait handles,
    /// and Dispose releases them. StopARCStation is the step that sets the closing flag,
    /// unregisters level-3 devices and stops the watchdog link. Dispose only releases objects.
    /// </summary>
    public class ARCStation : IDisposable
    {
        #region members

        /// <summary>
        /// Bitmaps the drawing methods choose from. The caller supplies them, and this class
        /// neither creates nor disposes them.
        /// </summary>
        private ARCStationRes _StationRes = null;
        /// <summary>
        /// Passed into the execution context whenever a received configuration is parsed.
        /// </summary>
        private string[] _PluginsSearchPathList = null;
        /// <summary>
        /// Its Name goes with every command sent to the station. UpdateARCStationUser replaces it
        /// at any time.
        /// </summary>
        private User _User = null;

        // From configuration file
        private string _ID = null;
        /// <summary>
        /// When false, MonitoringDoAction does not act: it resets the state to None, which closes
        /// the watchdog link.
        /// </summary>
        private bool _IsMonitored = false;
        /// <summary>
        /// Its Address is also the target of every ping, so the ping step and the watchdog step
        /// always aim at the same host.
        /// </summary>
        private IPEndPoint _WatchdogIpPort = null;
        /// <summary>
        /// Used only by the level-3 client. It is built from the same address as the watchdog
        /// endpoint, but with the engine port.
        /// </summary>
        private IPEndPoint _EngineIpPort = null;
        private string _BookmarkText = string.Empty;

        // From network
        private object _StationInfoSync = new object();
        /// <summary>
        /// Latest station state message. It is null until the first one arrives and is set back to
        /// null each time CloseWatchdogConnection runs, and most status checks treat null as "no
        /// good information yet".
        /// </summary>
        private ARCStationStateMsg _StationInfo = null;
        private object _StationDevicesInfoSync = new object();
        /// <summary>
        /// Set only when a devices message carries the same configuration ID as _Configuration. Any
        /// other devices message clears it to null.
        /// </summary>
        private ARCDevicesStateMsg _StationDevicesInfo = null;
        private object _ConfigurationSync = new object();
        /// <summary>
        /// Parsed from the last Configuration message that loaded without error. While it is null,
        /// TryStationState asks for it on every poll.
        /// </summary>
        private ARCStationConfiguration _Configuration = null;
        /// <summary>
        /// Latch so that FireOnUpdaterError is raised once per error episode instead of on every
        /// state update. UpdateARCStation clears it.
        /// </summary>
        private bool _IsNewUpdaterError = false;
        /// <summary>
        /// Time of the last devices message whose configuration ID matched. Once mismatches have
        /// lasted more than 10 s, each further mismatched message sends another configuration
        /// request.
        /// </summary>
        private DateTime _LastConfigDeviceStateIDMatch = DateTime.Now;

        // Monitoring
        private bool _Closing = false;
        /// <summary>
        /// Set by each MonitoringDoAction call. The tick handler restarts from a ping when it is
        /// more than 20 s old, and DrawMonitor1 shows it as the timestamp while no station info
        /// exists.
        /// </summary>
        private DateTime _LastMonitoringActionTime = DateTime.Now;
        /// <summary>
        /// Last result reached in the ping, watchdog and station-state chain. The tick handler
        /// reads it to pick the next action.
        /// </summary>
        private MonitoringState _MonitoringState = MonitoringState.None;
        /// <summary>
        /// Action whose reply is still awaited. MonitoringUpdateState and OnPingCompleted set it
        /// back to None, and only then does the tick handler start a new step.
        /// </summary>
        private MonitoringAction _MonitoringCurrentAction = MonitoringAction.None;
        /// <summary>
        /// Guards the monitoring fields. C# lock is re-entrant, which lets MonitoringDoAction and
        /// MonitoringUpdateState call each other while the lock is already held on the same thread.
        /// </summary>
        private object _MonitoringSync = new object();
        /// <summary>
        /// Ping in flight, if any. TryPing and OnPingCompleted detach and dispose it.
        /// </summary>
        private Ping _Ping = null;
        private NetworkClient _WatchdogClient = null;
        /// <summary>
        /// One-shot 10 s timer armed after each watchdog request. Any received watchdog message
        /// disposes it before it can fire.
        /// </summary>
        private System.Threading.Timer _TimeoutTimer = null;
        /// <summary>
        /// Fires every _RefreshRate milliseconds to restart or repeat monitoring steps.
        /// MonitoringDoAction(Pinging) enables it and CloseWatchdogConnection disables it.
        /// </summary>
        private System.Timers.Timer _TickTimerStationState = null;
        /// <summary>
        /// Default only. Both constructors overwrite it with their refreshRate argument before the
        /// timer is built.
        /// </summary>
        private double _RefreshRate = 3000;

        // Events
        protected object _EventHandlerSync = new object();
        /// <summary>
        /// These events are added to, removed from and raised under _EventHandlerSync, so handlers
        /// run while that lock is held.
        /// </summary>
        protected event EventHandler<ARCStationEventArgs> _OnStationStateModified;
        protected event EventHandler<ARCStationEventArgs> _OnStationDevicesStateModified;
        protected event EventHandler<ARCStationEventArgs> _OnUpdaterError;
        protected event EventHandler<ARCStationEventArgs> _OnStationConfigUpdated;
        /// <summary>
        /// Number of handlers on the devices-state event. TryStationState asks for devices state
        /// only while it is above zero. The decrement is unconditional, so removing a handler that
        /// was never added still lowers the count.
        /// </summary>
        protected int _AskDevicesStateCounter = 0;
        protected object _EventLevel3HandlerSync = new object();
        /// <summary>
        /// Level-3 events use their own lock, _EventLevel3HandlerSync, so a slow level-3 handler
        /// does not block the station and device events.
        /// </summary>
        protected event EventHandler<ARCStationMonitoringLevel3EventArgs> _OnLevel3Event;

        // Technical members
        SqlManager _mSQL;
        /// <summary>
        /// Request currently awaiting a reply. None means idle.
        /// </summary>
        private enum MonitoringAction { None, Pinging, WatchdogConnectionAsking, StationStateAsking }
        /// <summary>
        /// Each request step ends in a KO or OK state. PingOK and WatchdogConnectionOK lead
        /// straight to the next step, while the KO states wait for the tick timer.
        /// </summary>
        private enum MonitoringState { None, PingKO, PingOK, WatchdogConnectionKO, WatchdogConnectionOK, StationStateKO, StationStateOK }
        public const int ARCStationMonitor1ItemHeight = 40;
        public const int ARCStationMonitor2ItemHeight = 22;
        /// <summary>
        /// Widest title column seen so far by DrawMonitor2 and DrawMonitor2PL. It only grows, so
        /// every row's data columns line up with the longest device name drawn.
        /// </summary>
        private int _MaxTitleLeft = 0;
        /// <summary>
        /// Filled by the network handler just before _TestConfigEvent is set. TestConfiguration
        /// reads it after its wait succeeds.
        /// </summary>
        private ConfigMsgTestConfigurationResponse _TestConfigResponse = null;
        private ConfigMsgSetConfigurationResponse _SetConfigResponse = null;
        /// <summary>
        /// Auto-reset events that hand a configuration reply from the network thread to the thread
        /// waiting in TestConfiguration or SetConfiguration.
        /// </summary>
        private AutoResetEvent _TestConfigEvent = new AutoResetEvent(false);
        private AutoResetEvent _SetConfigEvent = new AutoResetEvent(false);

        // Level3
        private NetworkClient _Level3Client = null;
        /// <summary>
        /// Device names registered for event streaming on the level-3 client. The list stops a
        /// device from being registered twice and tells StopLevel3Monitoring which ones to
        /// unregister.
        /// </summary>
        private List<string> _MonitoredDevices = new List<string>();
        /// <summary>
        /// Becomes true only when the engine answers with a hello on the level-3 client, not when
        /// StartLevel3Monitoring is called. StopLevel3Monitoring sets it back to false.
        /// </summary>
        private bool _Level3Running = false;
        private object _MonitoringLevel3Sync = new object();

        #endregion

        #region constructor, destructor, dispose methods

        /// <summary>
        /// Being private, it keeps outside code from building a station without an address,
        /// resources or user.
        /// </summary>
        private ARCStation()
        {
        }

        /// <summary>
        /// Sets up timers, clients and handlers before the final MonitoringDoAction(Pinging) call,
        /// which enables the tick timer and starts the first ping. With isMonitored false, that
        /// call only resets the state to None. Built this way, _mSQL stays null, and DrawMonitor2PL
        /// is the only shown code that reads it.
        /// </summary>
        public ARCStation(string id, bool isMonitored,
                            string ipAddress, int enginePort, int watchdogPort,
                            string text,
                            ARCStationRes stationRes,
                            int refreshRate,
                            string[] pluginsSearchPathList,
                            User user)
        {
            _StationRes = stationRes;
            _PluginsSearchPathList = pluginsSearchPathList;
            _RefreshRate = refreshRate;


            // Initialize Timer objects.
            _TickTimerStationState = new System.Timers.Timer(_RefreshRate);
            // The tick timer starts disabled. The Pinging step switches it on, so no tick runs
            // before the endpoints are set.
            _TickTimerStationState.Elapsed += new ElapsedEventHandler(OnTickTimerStationState);
            _TickTimerStationState.Enabled = false;

            // Initialize network objects.
            _WatchdogClient = new NetworkClient();
            // Every watchdog reply, whether hello, state, devices, configuration or config
            // response, is handled by WatchdogSocket_OnNetworkMessage.
            _WatchdogClient.OnNetworkObjectReceived += new EventHandler<NetworkObjectReceivedEventArgs>(WatchdogSocket_OnNetworkMessage);
            _Level3Client = new NetworkClient();
            _Level3Client.OnNetworkObjectReceived += new EventHandler<NetworkObjectReceivedEventArgs>(Levl3Monitoring_NetworkObjectReceived);

            // Initialize fields.
            _ID = id;
            _IsMonitored = isMonitored;
            // Both endpoints share ipAddress and differ only in port.
            _WatchdogIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, watchdogPort);
            _EngineIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, enginePort);
            _BookmarkText = text;
            _User = user;

            // Start monitoring.
            MonitoringDoAction(MonitoringAction.Pinging);
        }

        /// <summary>
        /// Same set-up as the other constructor, plus the SqlManager that DrawMonitor2PL uses to
        /// look up unit status.
        /// </summary>
        public ARCStation(string id, bool isMonitored,
                            string ipAddress, int enginePort, int watchdogPort,
                            string text,
                            ARCStationRes stationRes,
                            int refreshRate,
                            string[] pluginsSearchPathList,
                            User user,
                            SqlManager sqlManager)
        {
            _StationRes = stationRes;
            _PluginsSearchPathList = pluginsSearchPathList;
            _RefreshRate = refreshRate;


            // Initialize Timer objects.
            _TickTimerStationState = new System.Timers.Timer(_RefreshRate);
            _TickTimerStationState.Elapsed += new ElapsedEventHandler(OnTickTimerStationState);
            _TickTimerStationState.Enabled = false;

            // Initialize network objects.
            _WatchdogClient = new NetworkClient();
            _WatchdogClient.OnNetworkObjectReceived += new EventHandler<NetworkObjectReceivedEventArgs>(WatchdogSocket_OnNetworkMessage);
            _Level3Client = new NetworkClient();
            _Level3Client.OnNetworkObjectReceived += new EventHandler<NetworkObjectReceivedEventArgs>(Levl3Monitoring_NetworkObjectReceived);

            // Initialize fields.
            _ID = id;
            _IsMonitored = isMonitored;
            _WatchdogIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, watchdogPort);
            _EngineIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, enginePort);
            _BookmarkText = text;
            _User = user;

            // Start monitoring.
            MonitoringDoAction(MonitoringAction.Pinging);
            // Assigned after monitoring has begun, so a ping may already be in flight. None of the
            // monitoring steps use it.
            _mSQL = sqlManager;
        }

        // Properties

        public string ID
        {
            get { return _ID; }
        }

        public bool IsMonitored
        {
            get { return _IsMonitored; }
        }

        public IPEndPoint WatchdogIpPort
        {
            get { return _WatchdogIpPort; }
        }

        public IPEndPoint EngineIpPort
        {
            get { return _EngineIpPort; }
        }

        public string BookmarkText
        {
            get { return _BookmarkText; }
        }

        /// <summary>
        /// Returned without locking and may become null once the watchdog link closes. Callers
        /// should hold StationInfoSync while reading it.
        /// </summary>
        public ARCStationStateMsg StationInfo
        {
            get { return _StationInfo; }
        }

        /// <summary>
        /// Exposes the lock the network handler uses when it replaces _StationInfo, so callers can
        /// read a consistent message.
        /// </summary>
        public object StationInfoSync
        {
            get { return _StationInfoSync; }
        }

        public ARCDevicesStateMsg StationDevicesInfo
        {
            get { return _StationDevicesInfo; }
        }

        public object StationDevicesInfoSync
        {
            get { return _StationDevicesInfoSync; }
        }

        public ARCStationConfiguration Configuration
        {
            get { return _Configuration; }
        }

        /// <summary>
        /// Lock taken by the handler that replaces _Configuration. DrawMonitor1 takes it nested
        /// inside StationInfoSync.
        /// </summary>
        public object ConfigurationSync
        {
            get { return _ConfigurationSync; }
        }

        /// <summary>
        /// Checks the cached devices message under its lock. The result is false both when the
        /// device is unknown and when no valid devices message is cached.
        /// </summary>
        public bool DeviceStateInfoExist(string deviceName)
        {
            lock (_StationDevicesInfoSync)
            {
                if (_StationDevicesInfo != null)
                {
                    return _StationDevicesInfo.DeviceStateList.ContainsKey(deviceName);
                }
            }
            return false;
        }

        // Station state modified events.

        public void AddOnStationStateModifiedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            // Adding and removing handlers under the same lock that raising uses keeps the
            // delegate list stable while it is being invoked.
            lock (_EventHandlerSync)
            {
                _OnStationStateModified += handler;
            }
        }

        public void RemoveOnStationStateModifiedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnStationStateModified -= handler;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the thread that reported the change, which can be a timer,
        /// ping-completion or network-receive thread, and inside _EventHandlerSync.
        /// </summary>
        protected void FireOnStationStateModified(object sender, ARCStation station)
        {
            lock (_EventHandlerSync)
            {
                if (_OnStationStateModified != null)
                    _OnStationStateModified(sender, new ARCStationEventArgs(station));
            }
        }

        // Stations devices state modified events.

        public void AddOnStationDevicesStateModifiedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnStationDevicesStateModified += handler;
                // Each subscriber raises the counter, which makes TryStationState start requesting
                // device states on its next poll.
                _AskDevicesStateCounter++;
            }
        }

        public void RemoveOnStationDevicesStateModifiedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnStationDevicesStateModified -= handler;
                // When the last subscriber leaves, the counter drops to zero and device-state
                // requests stop.
                _AskDevicesStateCounter--;
            }
        }

        /// <summary>
        /// Raised from the network handler while _ConfigurationSync is held, right after the new
        /// devices message has been stored.
        /// </summary>
        protected void FireOnStationDevicesStateModified(object sender, ARCStation station)
        {
            lock (_EventHandlerSync)
            {
                if (_OnStationDevicesStateModified != null)
                    _OnStationDevicesStateModified(sender, new ARCStationEventArgs(station));
            }
        }

        // Updater events

        public void AddOnUpdaterErrorEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            // Updater-error listeners are raised by MonitoringUpdateState at most once until
            // _IsNewUpdaterError is cleared.
            lock (_EventHandlerSync)
            {
                _OnUpdaterError += handler;
            }
        }

        public void RemoveOnUpdaterErrorEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnUpdaterError -= handler;
            }
        }

        protected void FireOnUpdaterError(object sender, ARCStation station)
        {
            lock (_EventHandlerSync)
            {
                if (_OnUpdaterError != null)
                    _OnUpdaterError(sender, new ARCStationEventArgs(station));
            }
        }

        // Configuration changed events

        public void AddOnStationConfigurationUpdatedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnStationConfigUpdated += handler;
            }
        }

        public void RemoveOnStationConfigurationUpdatedEventHandler(EventHandler<ARCStationEventArgs> handler)
        {
            lock (_EventHandlerSync)
            {
                _OnStationConfigUpdated -= handler;
            }
        }

        /// <summary>
        /// Raised only after a received configuration has parsed and been stored, with
        /// _ConfigurationSync still held.
        /// </summary>
        protected void FireOnStationConfigurationUpdated(object sender, ARCStation station)
        {
            lock (_EventHandlerSync)
            {
                if (_OnStationConfigUpdated != null)
                    _OnStationConfigUpdated(sender, new ARCStationEventArgs(station));
            }
        }

        // Network methods

        public void ClearDeviceCountersLevel2()
        {
            // Sent only while the watchdog link is connected. When it is not, the request is
            // dropped without notice.
            if (_WatchdogClient.Connected)
            {
                _WatchdogClient.SendObject(new MonitoringCmdClearDeviceCounters(_User.Name));
            }
        }
        /// <summary>
        /// Writes a coloured, underlined bold title paragraph and then a bulleted list of the
        /// message entries, newest first. The color argument is a colour-table index for \cf. The
        /// first entry opens the bulleted, indented paragraph style, and later entries only add the
        /// bullet text marker.
        /// </summary>
        private static void AddDisplayInfoTextSection(StringBuilder sb, TimestampedMessage msg, string color, string title)
        {
            sb.Append(@"\pard\cf");
            sb.Append(color);
            sb.Append(@"\ul\b\f0\fs20 ");
            sb.Append(title);
            sb.Append(@"\cf0\ulnone\b0\par" + "\r\n");

            bool firstEntry1 = true;
            string msgText;
            // Walks backwards, so a MessageList of [a, b, c] appears as c, b, a.
            for (int i = msg.MessageList.Count - 1; i >= 0; i--)
            {
                if (firstEntry1)
                {
                    sb.Append(@"\pard{\pntext\f1\'B7\tab}{\*\pn\pnlvlblt\pnf1\pnindent0{\pntxtb\'B7}}\fs16\fi-284\li568 ");
                    firstEntry1 = false;
                }
                else
                {
                    sb.Append(@"{\pntext\f1\'B7\tab}");
                }
                // CRLF is replaced before bare LF. Replacing LF first would turn each CRLF into a
                // stray carriage return followed by \line.
                msgText = msg.MessageList[i].ToString().Replace("\r\n", @"\line ");
                msgText = msgText.Replace("\n", @"\line ");
                sb.Append(msgText);
                sb.Append(@"\par" + "\r\n");
            }
        }

        /// <summary>
        /// Builds a complete RTF document with sections only for counters above zero and loads it
        /// into the box. When all three counters are zero, the box gets an empty document.
        /// </summary>
        public static void DisplayInfoTextLevel2(RichTextBox rtb,
                                                    TimestampedMessage criticalErrors,
                                                    TimestampedMessage warnings,
                                                    TimestampedMessage info)
        {
            // Colour-table entry 0 is the default colour, and entries 1, 2 and 3 are RGB
            // (255,0,0), (255,127,0) and (0,255,0). Sections pass "1", "2" and "3" to pick them.
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss\fcharset0 Arial;}{\f1\fnil\fcharset2 Symbol;}}" + "\r\n" +
                                                    @"{\colortbl ;\red255\green0\blue0;\red255\green127\blue0;\red0\green255\blue0;}" + "\r\n" +
                                                    @"{\*\generator Example Software;}\viewkind4\uc1");

            if (criticalErrors.Value > 0)
                AddDisplayInfoTextSection(sb, criticalErrors, @"1", "Critical alerts :");
            if (warnings.Value > 0)
                AddDisplayInfoTextSection(sb, warnings, @"2", "Warnings :");
            if (info.Value > 0)
                AddDisplayInfoTextSection(sb, info, @"3", "Info :");

            // Closes the outer RTF group opened by {\rtf1.
            sb.Append(@"\pard\par" + "\r\n" + "}\r\n\0");

            // Write message to the RichTextBox.
            MemoryStream ms = new MemoryStream();
            // Code page 1252 matches the \ansicpg1252 header, so the characters written decode the
            // same way when LoadFile reads them.
            StreamWriter sw = new StreamWriter(ms, Encoding.GetEncoding(1252));
            sw.Write(sb.ToString());
            sw.Flush();

            // The writer leaves the stream position at the end, so it is rewound before LoadFile
            // reads it.
            ms.Seek(0, SeekOrigin.Begin);
            try
            {
                rtb.LoadFile(ms, RichTextBoxStreamType.RichText);
            }
            catch
            {
                // If the RTF cannot be parsed, the box is emptied rather than left showing the
                // previous text.
                rtb.Clear();
            }
            // Closing the writer also closes the underlying MemoryStream.
            sw.Close();
        }

        /// <summary>
        /// Same RTF pipeline as the level-2 view, but with a one-colour table, so all three
        /// sections use index 1 (red).
        /// </summary>
        public static void DisplayInfoTextLevel1(RichTextBox rtb,
                                                    TimestampedMessage readerErrors,
                                                    TimestampedMessage IOErrors,
                                                    TimestampedMessage clientErrors)
        {
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss\fcharset0 Arial;}{\f1\fnil\fcharset2 Symbol;}}" + "\r\n" +
                                                    @"{\colortbl ;\red255\green0\blue0;}" + "\r\n" +
                                                    @"{\*\generator Example Software;}\viewkind4\uc1");

            if (readerErrors.Value > 0)
                AddDisplayInfoTextSection(sb, readerErrors, @"1", "Reader critical alerts :");
            if (IOErrors.Value > 0)
                AddDisplayInfoTextSection(sb, IOErrors, @"1", "IO critical alerts  :");
            if (clientErrors.Value > 0)
                AddDisplayInfoTextSection(sb, clientErrors, @"1", "Client critical alerts :");

            sb.Append(@"\pard\par" + "\r\n" + "}\r\n\0");

            // Write message to the RichTextBox.
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms, Encoding.GetEncoding(1252));
            sw.Write(sb.ToString());
            sw.Flush();

            ms.Seek(0, SeekOrigin.Begin);
            try
            {
                rtb.LoadFile(ms, RichTextBoxStreamType.RichText);
            }
            catch
            {
                rtb.Clear();
            }
            sw.Close();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Formats the engine address, the monitored flag, the monitoring state and the watchdog
        /// endpoint, with culture-independent formatting.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} - {1}:{2} - {3}", _EngineIpPort.Address.ToString(), _IsMonitored, _MonitoringState, _WatchdogIpPort);
        }

        // Monitoring1.
        public int DrawMonitor1(Graphics g, Rectangle bounds, Color backColor, Font font, Color fontColor)
        {
            // DrawMonitor1 draws one station row from left to right. Each piece moves currentLeft
            // on by its width plus a small gap, and the return value is the width used. It returns
            // 0 while closing. Any exception is swallowed, and the width drawn so far is returned.
            string text;
            int currentTop = bounds.Top;
            // Vertical position for the 16-pixel flags. With a 40-pixel row, they sit 12 pixels
            // below the top.
            int imageTop = currentTop + (bounds.Height - 16) / 2;
            int currentLeft = bounds.Left;
            SizeF textSize;
            SolidBrush textBrush = new SolidBrush(fontColor);

            // Closing?
            if (_Closing)
                return 0;

            try
            {
                // Everything is drawn under _StationInfoSync, so the network handler cannot swap
                // the state message in the middle of a row.
                lock (_StationInfoSync)
                {
                    // Clear item.
                    g.FillRectangle(new SolidBrush(backColor), bounds);
                    // Draw station state image.
                    Image tmpImg = GetStationStateImageMonitor1();
                    // The state image is centred on its own height, since the system icons and the
                    // 32-pixel flags can differ from the 16-pixel ones.
                    g.DrawImageUnscaled(tmpImg, currentLeft, currentTop + (bounds.Height - tmpImg.Height) / 2);
                    currentLeft += tmpImg.Width + 4;
                    // Draw text timestamp.
                    text = GetTimeStampMonitoring();
                    textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                    currentLeft += (int)textSize.Width + 1;

                    // Draw text monitoring state
                    text = GetLeftTextMonitor1();
                    // GetLeftTextMonitor1 returns an empty string for a monitored station that is
                    // not in error, and no space is reserved for it.
                    if (!string.IsNullOrEmpty(text))
                    {
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 2;
                    }

                    // Only display text info if connections are OK.
                    if (_StationInfo != null && _StationInfo.Watchdog.EngineConnectionStatus.Value == Status.RepliedOK)
                    {
                        // Write "Connections" text.
                        text = string.Format(CultureInfo.InvariantCulture, " Connections: Readers ({0}/{1})", _StationInfo.Engine.ReadersQuantityConnected.Value, _StationInfo.Engine.ReadersQuantityDeclared);
                        // The counters are drawn only after the null and RepliedOK check above, so
                        // the Is...Error helpers below always see a non-null _StationInfo here.
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write reader connection state
                        g.DrawImageUnscaled(GetSmallFlag(IsReaderConnectionError()), currentLeft, imageTop);
                        // 16 pixels of flag plus a 2-pixel gap.
                        currentLeft += 18;

                        text = string.Format(CultureInfo.InvariantCulture, " I/Os ({0}/{1})", _StationInfo.Engine.IOsQuantityConnected.Value, _StationInfo.Engine.IOsQuantityDeclared);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write io connection state.
                        g.DrawImageUnscaled(GetSmallFlag(IsIoConnectionError()), currentLeft, imageTop);
                        currentLeft += 18;

                        text = string.Format(CultureInfo.InvariantCulture, " Clients ({0}/{1})", _StationInfo.Engine.ClientsQuantityConnected.Value, _StationInfo.Engine.ClientsQuantityMonitored);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write client connection state.
                        g.DrawImageUnscaled(GetSmallFlag(IsClientConnectionError()), currentLeft, imageTop);
                        currentLeft += 18;

                        text = string.Format(CultureInfo.InvariantCulture, " Critical errors: Readers ({0})", _StationInfo.Engine.ReadersQuantityErrorsCritical.Value);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write reader critical error.
                        g.DrawImageUnscaled(GetSmallFlag(IsReaderCriticalError()), currentLeft, imageTop);
                        currentLeft += 18;

                        text = string.Format(CultureInfo.InvariantCulture, " I/Os ({0})", _StationInfo.Engine.IOsQuantityErrorsCritical.Value);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write io critical error.
                        g.DrawImageUnscaled(GetSmallFlag(IsIoCriticalError()), currentLeft, imageTop);
                        currentLeft += 18;

                        text = string.Format(CultureInfo.InvariantCulture, " Clients ({0})", _StationInfo.Engine.ClientsQuantityErrorsCritical.Value);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                        // Write client critical error.
                        g.DrawImageUnscaled(GetSmallFlag(IsClientCriticalError()), currentLeft, imageTop);
                        currentLeft += 18;
                    }
                    // Lock order here is _StationInfoSync, then _ConfigurationSync.
                    lock (_ConfigurationSync)
                    {
                        // Add station configuration name
                        if (_Configuration != null)
                        {
                            // Shown only when the configuration's "Comments" property is
                            // non-empty.
                            string configName = _Configuration.Properties.Read("Comments");
                            if (!string.IsNullOrEmpty(configName))
                            {
                                text = string.Format(CultureInfo.InvariantCulture, " (Config: {0})", configName);
                                textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                                currentLeft += (int)textSize.Width + 1;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // With bounds.Left at 10 and currentLeft ending at 310, the method reports 301.
            return currentLeft - bounds.Left + 1;
        }

        /// <summary>
        /// Measures first, then centres the text vertically. With a 22-pixel row and a 14-pixel
        /// text height, it draws 4 pixels below the top. The measured size is returned so callers
        /// can move on by its width.
        /// </summary>
        private static SizeF DrawText(string text, Graphics g, Font font, Brush brush, int currentLeft, int currentTop, int height)
        {
            SizeF textSize = g.MeasureString(text, font);
            g.DrawString(text, font, brush, currentLeft, currentTop + (height - (int)textSize.Height) / 2);
            return textSize;
        }

        // Monitoring 2.
        public int DrawMonitor2(Graphics g, Rectangle bounds, int offset, Color backColor, string deviceDisplayName, string deviceFullName, bool isSelected, Font font, bool drawHeaderText, Font headerFont, bool drawCheckbox, bool itemChecked, ref bool maxTitleLeftChanged)
        {
            // DrawMonitor2 draws one device row: an optional checkbox and title, then, when a full
            // name is given, connection and error icons, alert counters, type-specific event
            // counters and the latest event. Values come from the cached devices message, looked
            // up by deviceFullName. It returns the width used, or 0 while closing or when the row
            // has no width.
            string text;
            int currentTop = bounds.Top;
            int currentLeft = bounds.Left;
            SizeF textSize;
            bool hasDeviceFullName = !string.IsNullOrEmpty(deviceFullName);
            // Selected rows use the system highlight colours for both background and text.
            Brush textBrush = isSelected ? SystemBrushes.HighlightText : SystemBrushes.ControlText;

            // Closing?
            if (_Closing)
                return 0;

            // Item visible?
            if (bounds.Width <= 0)
                return 0;

            // The fill width is extended by the visible clip width so the background covers the
            // whole visible row, not just the given bounds.
            try
            {
                // There is a little corruption at the left-hand side of the image
                bounds.Width += (int)g.VisibleClipBounds.Width;

                // Clear item.
                g.FillRectangle(isSelected ? SystemBrushes.Highlight : new SolidBrush(backColor), bounds);

                // Draw header text if required.
                if (drawHeaderText)
                {
                    if (drawCheckbox)
                    {
                        // The checkbox image takes 16 pixels plus a 2-pixel gap, making 18.
                        g.DrawImageUnscaled(itemChecked ? _StationRes.BmpCheckBoxChecked : _StationRes.BmpCheckBoxUnchecked, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 18;
                    }
                    textSize = DrawText(deviceDisplayName, g, headerFont, textBrush, currentLeft, currentTop, bounds.Height);
                    // 29 equals the 18-pixel checkbox advance plus an 11-pixel gap, and without a
                    // checkbox only the 11-pixel gap is added. For example, title width 80, offset
                    // 0 and a checkbox give 109.
                    int titleLeft = (int)textSize.Width + offset + (drawCheckbox ? 29 : 11);
                    if (_MaxTitleLeft < titleLeft)
                    {
                        _MaxTitleLeft = titleLeft;
                        // Tells the caller that rows already drawn used a narrower title column
                        // than the one now in effect.
                        maxTitleLeftChanged = true;
                    }
                    // Data columns start at the shared title column, shifted left by offset. With
                    // _MaxTitleLeft 109 and offset 20, they start 89 pixels after bounds.Left.
                    currentLeft = bounds.Left + _MaxTitleLeft - offset;
                }

                // With no full name, the row is a header only, and its width ends after the title
                // column.
                if (!hasDeviceFullName)
                    return currentLeft - bounds.Left + 1;

                // GetDeviceState reads _StationDevicesInfo without its own lock and relies on this
                // one.
                lock (_StationDevicesInfoSync)
                {
                    ARCDeviceState deviceState = GetDeviceState(deviceFullName);

                    // Draw state images
                    if (deviceState == null)
                    {
                        // Shown when no valid devices message is cached or when the device is not
                        // listed in it.
                        g.DrawImageUnscaled(_StationRes.BmpNoInfo, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 18;

                        text = "No Information";
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;
                    }
                    else
                    {
                        // The connection icon takes 24 pixels, and the critical flag after it
                        // takes 18.
                        g.DrawImageUnscaled(deviceState.Connected ? _StationRes.BmpConnected : _StationRes.BmpDisconnected, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 24;
                        g.DrawImageUnscaled(GetSmallFlag(HasDeviceCriticalError(deviceState)), currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 18;

                        // Draw state text
                        object unOpenedPluginCriticalAlerts = deviceState.GetProperty("C");
                        // The "C" property is an optional extra count, cast to int when present.
                        // For example, 2 critical errors and a property value of 3 display as
                        // "Critical (2 + 3)".
                        if (unOpenedPluginCriticalAlerts == null)
                            text = string.Format(CultureInfo.InvariantCulture, " Critical ({0})", deviceState.DeviceCriticalErrors.Value);
                        else
                            text = string.Format(CultureInfo.InvariantCulture, " Critical ({0} + {1})", deviceState.DeviceCriticalErrors.Value, (int)unOpenedPluginCriticalAlerts);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        // Same pattern for warnings with property "W", and for info below with
                        // property "I".
                        object unOpenedPluginWarning = deviceState.GetProperty("W");
                        if (unOpenedPluginWarning == null)
                            text = string.Format(CultureInfo.InvariantCulture, " Warning ({0})", deviceState.DeviceWarnings.Value);
                        else
                            text = string.Format(CultureInfo.InvariantCulture, " Warning ({0} + {1})", deviceState.DeviceWarnings.Value, (int)unOpenedPluginWarning);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        object unOpenedPluginInfo = deviceState.GetProperty("I");
                        if (unOpenedPluginInfo == null)
                            text = string.Format(CultureInfo.InvariantCulture, " Info ({0})", deviceState.DeviceInfo.Value);
                        else
                            text = string.Format(CultureInfo.InvariantCulture, " Info ({0} + {1})", deviceState.DeviceInfo.Value, (int)unOpenedPluginInfo);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        // Only reader units, I/O devices and filters get event counters. Other
                        // device types go straight to the last-event text.
                        if (deviceState is ARCDeviceStateReaderUnit)
                        {
                            ARCDeviceStateReaderUnit deviceStateUnit = deviceState as ARCDeviceStateReaderUnit;

                            text = string.Format(CultureInfo.InvariantCulture, "Read started ({0})", deviceStateUnit.EventQuantityStartRead.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Data ({0})", deviceStateUnit.EventQuantityData.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Read stopped ({0})", deviceStateUnit.EventQuantityStopRead.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Write started ({0})", deviceStateUnit.EventQuantityStartWrite.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Write stopped ({0})", deviceStateUnit.EventQuantityStopWrite.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }
                        else if (deviceState is ARCDeviceStateIO)
                        {
                            ARCDeviceStateIO deviceStateUnit = deviceState as ARCDeviceStateIO;

                            text = string.Format(CultureInfo.InvariantCulture, "State changed ({0})", deviceStateUnit.EventQuantityIOStateChanged.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }
                        else if (deviceState is ARCDeviceStateFilter)
                        {
                            ARCDeviceStateFilter deviceStateUnit = deviceState as ARCDeviceStateFilter;

                            text = string.Format(CultureInfo.InvariantCulture, "Data In ({0})", deviceStateUnit.EventQuantityDataIn.Value.ToString());
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Data Out ({0})", deviceStateUnit.EventQuantityDataOut.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }

                        DateTime lastEventTime;
                        string lastEventType;
                        // GetLatestEventTime fills in both the time and the type name of the
                        // device's most recent event.
                        deviceState.GetLatestEventTime(out lastEventTime, out lastEventType);

                        text = string.Format(CultureInfo.InvariantCulture, " Last event: {0}", lastEventType);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        // The "G" format gives the general date and long time in the current
                        // culture.
                        text = lastEventTime.ToString("G");
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Drawing errors are swallowed, so a bad entry shows a partly drawn row instead of
                // breaking the list paint.
                System.Diagnostics.Debug.Assert(true, "ARCStation exception : " + ex.Message);
            }
            return currentLeft - bounds.Left + 1;
        }

        public int DrawMonitor2PL(Graphics g, Rectangle bounds, int offset, Color backColor, string deviceDisplayName, string deviceFullName, bool isSelected, Font font, bool drawHeaderText, Font headerFont, bool drawCheckbox, bool itemChecked, ref bool maxTitleLeftChanged)
        {
            // DrawMonitor2PL lays out rows like DrawMonitor2, but each device row starts with a
            // status flag and text taken from _mSQL.GetUnitStatus. Device details are drawn only
            // when the device state exists and the engine connection reports RepliedOK. This
            // variant shows only the critical counter, not warnings or info, and adds 500 pixels
            // to the reported width.
            string ErrorMsg = string.Empty;
            string ErrorNum = string.Empty;
            string text;
            int currentTop = bounds.Top;
            int currentLeft = bounds.Left;
            SizeF textSize;
            bool hasDeviceFullName = !string.IsNullOrEmpty(deviceFullName);
            Brush textBrush = isSelected ? SystemBrushes.HighlightText : SystemBrushes.ControlText;

            // Closing?
            if (_Closing)
                return 0;

            // Item visible?
            if (bounds.Width <= 0)
                return 0;

            try
            {
                // There is a little corruption at the left-hand side of the image
                bounds.Width += (int)g.VisibleClipBounds.Width;

                // Clear item.
                g.FillRectangle(isSelected ? SystemBrushes.Highlight : new SolidBrush(backColor), bounds);

                // Draw header text if required.
                if (drawHeaderText)
                {
                    if (drawCheckbox)
                    {
                        g.DrawImageUnscaled(itemChecked ? _StationRes.BmpCheckBoxChecked : _StationRes.BmpCheckBoxUnchecked, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 18;
                    }
                    textSize = DrawText(deviceDisplayName, g, headerFont, textBrush, currentLeft, currentTop, bounds.Height);
                    int titleLeft = (int)textSize.Width + offset + (drawCheckbox ? 29 : 11);
                    if (_MaxTitleLeft < titleLeft)
                    {
                        _MaxTitleLeft = titleLeft;
                        maxTitleLeftChanged = true;
                    }
                    currentLeft = bounds.Left + _MaxTitleLeft - offset;
                }

                if (!hasDeviceFullName)
                    return currentLeft - bounds.Left + 1;

                lock (_StationDevicesInfoSync)
                {
                    ARCDeviceState deviceState = GetDeviceState(deviceFullName);

                    // Draw state images
                    if ((deviceState == null) || (_StationInfo == null) || (_StationInfo.Watchdog.EngineConnectionStatus.Value != Status.RepliedOK))
                    {
                        // Branch used when the device has no cached state or the station link is
                        // not RepliedOK: only the database status is shown, next to the no-info
                        // icon.
                        ErrorMsg = _mSQL.GetUnitStatus("0000", deviceFullName, "2");
                        // The first character of the status string, trimmed, picks the flag
                        // colour. Values "0" to "4" each select a bitmap, and any other value
                        // draws no flag but still takes the space. An empty string makes Substring
                        // throw, and the catch below then ends the row.
                        ErrorNum = ErrorMsg.Substring(0, 1).Trim();
                        switch (ErrorNum)
                        {
                            case "0":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleRed16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "1":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleOran16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "2":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleJaun16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "3":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleGreen16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "4":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleBleu16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                        }
                        // 38 pixels are reserved whether or not a flag was drawn, so the columns
                        // stay aligned.
                        currentLeft += 38;

                        g.DrawImageUnscaled(_StationRes.BmpNoInfo, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 24;
                        // 24 plus 18 match the connection icon and critical-flag advances of the
                        // other branch, so the status text starts at the same x in both branches.
                        currentLeft += 18;

                        // Both branches build the same text: the status string from its eleventh
                        // character on, followed by a bar separator. A string shorter than ten
                        // characters throws, and the row ends in the catch.
                        if (offset == 0)
                        {
                            text = ErrorMsg.Substring(10) + "|";
                        }
                        else
                        {
                            text = ErrorMsg.Substring(10) + "|";
                        }
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 15;
                    }
                    else
                    {
                        // Same status lookup and flag choice as the fallback branch. Here it is
                        // followed by the live connection icon and critical flag.
                        ErrorMsg = _mSQL.GetUnitStatus("0000", deviceFullName, "2");
                        ErrorNum = ErrorMsg.Substring(0, 1).Trim();
                        switch (ErrorNum)
                        {
                            case "0":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleRed16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "1":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleOran16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "2":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleJaun16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "3":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleGreen16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                            case "4":
                                g.DrawImageUnscaled(_StationRes.BmpFlagPoleBleu16, currentLeft, currentTop + (bounds.Height - 16) / 2);
                                break;
                        }
                        currentLeft += 38;

                        g.DrawImageUnscaled(deviceState.Connected ? _StationRes.BmpConnected : _StationRes.BmpDisconnected, currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 24;
                        g.DrawImageUnscaled(GetSmallFlag(HasDeviceCriticalError(deviceState)), currentLeft, currentTop + (bounds.Height - 16) / 2);
                        currentLeft += 18;

                        if (offset == 0)
                        {
                            text = ErrorMsg.Substring(10) + "|";
                        }
                        else
                        {
                            text = ErrorMsg.Substring(10) + "|";
                        }
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 15;

                        // Draw state text
                        object unOpenedPluginCriticalAlerts = deviceState.GetProperty("C");
                        // The trailing spaces before the bar pad the plain form, so it takes up
                        // roughly as much width as the "x + y" form.
                        if (unOpenedPluginCriticalAlerts == null)
                            text = string.Format(CultureInfo.InvariantCulture, " Critical ({0})    |", deviceState.DeviceCriticalErrors.Value);
                        else
                            text = string.Format(CultureInfo.InvariantCulture, " Critical ({0} + {1})|", deviceState.DeviceCriticalErrors.Value, (int)unOpenedPluginCriticalAlerts);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        if (deviceState is ARCDeviceStateReaderUnit)
                        {
                            ARCDeviceStateReaderUnit deviceStateUnit = deviceState as ARCDeviceStateReaderUnit;

                            text = string.Format(CultureInfo.InvariantCulture, "Read started ({0})", deviceStateUnit.EventQuantityStartRead.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Data ({0})", deviceStateUnit.EventQuantityData.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Read stopped ({0})", deviceStateUnit.EventQuantityStopRead.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Write started ({0})", deviceStateUnit.EventQuantityStartWrite.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Write stopped ({0})", deviceStateUnit.EventQuantityStopWrite.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }
                        else if (deviceState is ARCDeviceStateIO)
                        {
                            ARCDeviceStateIO deviceStateUnit = deviceState as ARCDeviceStateIO;

                            text = string.Format(CultureInfo.InvariantCulture, "State changed ({0})", deviceStateUnit.EventQuantityIOStateChanged.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }
                        else if (deviceState is ARCDeviceStateFilter)
                        {
                            ARCDeviceStateFilter deviceStateUnit = deviceState as ARCDeviceStateFilter;

                            text = string.Format(CultureInfo.InvariantCulture, "Data In ({0})", deviceStateUnit.EventQuantityDataIn.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;

                            text = string.Format(CultureInfo.InvariantCulture, "Data Out ({0})", deviceStateUnit.EventQuantityDataOut.Value.ToString(CultureInfo.InvariantCulture));
                            textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                            currentLeft += (int)textSize.Width + 1;
                        }

                        DateTime lastEventTime;
                        string lastEventType;
                        deviceState.GetLatestEventTime(out lastEventTime, out lastEventType);

                        text = string.Format(CultureInfo.InvariantCulture, " Last event: {0}", lastEventType);
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 11;

                        text = lastEventTime.ToString("G");
                        textSize = DrawText(text, g, font, textBrush, currentLeft, currentTop, bounds.Height);
                        currentLeft += (int)textSize.Width + 1;
                    }
                    // The extra 500 pixels widen the reported row beyond what was drawn.
                    currentLeft += 500;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Assert(true, "ARCStation exception : " + ex.Message);
            }
            return currentLeft - bounds.Left + 1;
        }

        /// <summary>
        /// A device counts as critical when its "C" property holds a positive int or its own
        /// critical-error counter is above zero.
        /// </summary>
        private static bool HasDeviceCriticalError(ARCDeviceState deviceState)
        {
            object unOpenedPluginCriticalAlerts = deviceState.GetProperty("C");
            if (unOpenedPluginCriticalAlerts != null && (int)unOpenedPluginCriticalAlerts > 0)
                return true;
            return deviceState.DeviceCriticalErrors.Value > 0;
        }

        /// <summary>
        /// Expects the caller to hold _StationDevicesInfoSync. It returns null both when no devices
        /// message is cached and when the name is absent.
        /// </summary>
        private ARCDeviceState GetDeviceState(string deviceName)
        {
            if (_StationDevicesInfo == null || !_StationDevicesInfo.DeviceStateList.ContainsKey(deviceName))
                return null;
            else
                return _StationDevicesInfo.DeviceStateList[deviceName];
        }

        /// <summary>
        /// Prefers the time of the station's last event. Before any state message arrives, it falls
        /// back to the time of the last monitoring action.
        /// </summary>
        private string GetTimeStampMonitoring()
        {
            string text;
            if (_StationInfo != null)
                text = _StationInfo.GetLastEventTime().ToString("G");
            else
                text = _LastMonitoringActionTime.ToString("G");
            return text;
        }

        /// <summary>
        /// Describes how far along the ping, watchdog, engine chain the station has got. For
        /// example, in state WatchdogConnectionKO it returns " Ping OK. Trying to connect to ARC
        /// Station Watchdog". It returns an empty string for a monitored station in no error.
        /// </summary>
        public string GetLeftTextMonitor1()
        {
            StringBuilder text = new StringBuilder();

            // Monitored ?
            if (_IsMonitored)
            {
                // Is error ?
                if (IsStationInErrorState())
                {
                    // Ping state.
                    if (_MonitoringState == MonitoringState.None || _MonitoringState == MonitoringState.PingKO)
                    {
                        text.Append(" Trying to ping ARC Station");
                    }
                    else
                    {
                        text.Append(" Ping OK.");
                        // Watchdog connection state
                        if (_MonitoringState == MonitoringState.PingOK || _MonitoringState == MonitoringState.WatchdogConnectionKO)
                        {
                            text.Append(" Trying to connect to ARC Station Watchdog");
                        }
                        else
                        {
                            text.Append(" Watchdog connection OK.");
                            // Engine connection state
                            if (_StationInfo == null || _StationInfo.Watchdog.EngineConnectionStatus.Value != Status.RepliedOK)
                            {
                                text.Append(" But could not connect to ARC Engine");
                            }
                            else
                            {
                                text.Append(" Engine connection OK.");
                                // Engine process state
                                if (_StationInfo.Watchdog.EngineProcessStatus.Value != Status.RepliedOK)
                                {
                                    text.Append(" But ARC engine is in error");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                text.Append(" Not monitored");
            }

            return text.ToString();
        }

        /// <summary>
        /// Error icon while the chain is incomplete or the engine reports trouble, red flag when
        /// any counter check fails, green otherwise, and an information icon for unmonitored
        /// stations.
        /// </summary>
        private Image GetStationStateImageMonitor1()
        {
            Image image;
            if (_IsMonitored)
            {
                if (IsStationInErrorState())
                    image = SystemIcons.Error.ToBitmap();
                else if (IsStationRedFlaged())
                    image = _StationRes.BmpFlagRed32;
                else
                    image = _StationRes.BmpFlagGreen32;
            }
            else
            {
                image = SystemIcons.Information.ToBitmap();
            }
            return image;
        }

        /// <summary>
        /// Returns null when the updater is fine, so callers must handle the case of no image.
        /// </summary>
        private Image GetUpdaterErrorImageMonitor1()
        {
            Image image = null;
            if (IsUpdaterInErrorState())
                image = SystemIcons.Exclamation.ToBitmap();
            return image;
        }

        private Image GetSmallFlag(bool isRed)
        {
            return isRed ? _StationRes.BmpFlagRed16 : _StationRes.BmpFlagGreen16;
        }

        /// <summary>
        /// False while no state message is cached. Otherwise either a bad updater connection status
        /// or a bad updater process status counts.
        /// </summary>
        private bool IsUpdaterInErrorState()
        {
            return _StationInfo != null && ((_StationInfo.Watchdog.UpdaterConnectionStatus.Value != Status.RepliedOK) || (_StationInfo.Watchdog.UpdaterProcessStatus.Value != Status.RepliedOK));
        }

        /// <summary>
        /// Any monitoring state short of StationStateOK counts as error, even when a stale message
        /// would look healthy. So do engine connection or process statuses other than RepliedOK.
        /// </summary>
        private bool IsStationInErrorState()
        {
            return _MonitoringState != MonitoringState.StationStateOK ||
                (_StationInfo != null && (_StationInfo.Watchdog.EngineConnectionStatus.Value != Status.RepliedOK || _StationInfo.Watchdog.EngineProcessStatus.Value != Status.RepliedOK));
        }

        /// <summary>
        /// A missing state message also counts as red. The || short-circuits on null, so the
        /// helpers after it never see a null _StationInfo.
        /// </summary>
        private bool IsStationRedFlaged()
        {
            bool isRed = false;
            if (_StationInfo == null || IsReaderConnectionError() || IsIoConnectionError() || IsClientConnectionError() || IsReaderCriticalError() || IsIoCriticalError() || IsClientCriticalError())
                isRed = true;
            return isRed;
        }

        /// <summary>
        /// These helpers dereference _StationInfo directly, so callers check for null first. For
        /// example, 3 readers connected of 4 declared returns true.
        /// </summary>
        private bool IsReaderConnectionError()
        {
            return (_StationInfo.Engine.ReadersQuantityConnected.Value < _StationInfo.Engine.ReadersQuantityDeclared);
        }

        private bool IsIoConnectionError()
        {
            return (_StationInfo.Engine.IOsQuantityConnected.Value < _StationInfo.Engine.IOsQuantityDeclared);
        }

        private bool IsClientConnectionError()
        {
            return (_StationInfo.Engine.ClientsQuantityConnected.Value < _StationInfo.Engine.ClientsQuantityMonitored);
        }

        private bool IsReaderCriticalError()
        {
            return (_StationInfo.Engine.ReadersQuantityErrorsCritical.Value > 0);
        }

        private bool IsIoCriticalError()
        {
            return (_StationInfo.Engine.IOsQuantityErrorsCritical.Value > 0);
        }

        private bool IsClientCriticalError()
        {
            return (_StationInfo.Engine.ClientsQuantityErrorsCritical.Value > 0);
        }

        public void UpdateARCStationUser(User user)
        {
            _User = user;
        }

        /// <summary>
        /// Reconnects only when an endpoint or the monitored flag changes. IPEndPoint equality
        /// compares address and port. Either way, the new values are stored, the updater latch is
        /// cleared and listeners are told.
        /// </summary>
        public void UpdateARCStation(bool isMonitored,
                                        string ipAddress, int enginePort, int watchdogPort,
                                        string text)
        {
            IPEndPoint watchdogIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, watchdogPort);
            IPEndPoint engineIpPort = NetworkSocketIOHelper.GetIPV4EndPoint(ipAddress, enginePort);

            // Changing only the bookmark text leaves the running connection alone.
            bool reconnect = !object.Equals(_WatchdogIpPort, watchdogIpPort) || !object.Equals(_EngineIpPort, engineIpPort) || _IsMonitored != isMonitored;
            if (reconnect)
            {
                if (_Level3Running)
                    StopLevel3Monitoring();
                // Setting the action to None lets the tick timer treat the station as idle. When
                // monitoring has just been switched off, a later tick calls MonitoringDoAction,
                // which finds _IsMonitored false and resets the state to None.
                MonitoringDoAction(MonitoringAction.None);
            }

            _IsMonitored = isMonitored;
            _WatchdogIpPort = watchdogIpPort;
            _EngineIpPort = engineIpPort;
            _BookmarkText = text;
            _IsNewUpdaterError = false;

            // Pinging first closes the old watchdog link, so the chain restarts against the new
            // endpoints.
            if (reconnect && _IsMonitored)
                MonitoringDoAction(MonitoringAction.Pinging);

            FireOnStationStateModified(this, this);
        }

        /// <summary>
        /// Sets _Closing so the Draw methods return 0, stops level-3 monitoring and the watchdog
        /// link, then blocks the caller for 500 ms.
        /// </summary>
        public void StopARCStation()
        {
            _Closing = true;

            if (_Level3Running)
                StopLevel3Monitoring();
            CloseWatchdogConnection();

            Thread.Sleep(500);
        }
        #endregion

        #region monitoring

        /// <summary>
        /// Starts one step of the monitoring chain, under _MonitoringSync. For Pinging,
        /// CloseWatchdogConnection disables the tick timer, so the timer is re-enabled only after
        /// it. Reversing those two lines would leave monitoring without ticks.
        /// </summary>
        private void MonitoringDoAction(MonitoringAction action)
        {
            lock (_MonitoringSync)
            {
                _LastMonitoringActionTime = DateTime.Now;
                _MonitoringCurrentAction = action;

                // An unmonitored station never starts a step. Its state goes to None, which closes
                // any open watchdog link.
                if (!_IsMonitored)
                {
                    MonitoringUpdateState(MonitoringState.None);
                    return;
                }

                switch (action)
                {
                    case MonitoringAction.None:
                        break;

                    case MonitoringAction.Pinging:
                        CloseWatchdogConnection();
                        _TickTimerStationState.Enabled = true;
                        // The result comes back on OnPingCompleted, which moves the chain on.
                        TryPing();
                        break;

                    case MonitoringAction.WatchdogConnectionAsking:
                        TryWatchdogConnection();
                        break;

                    case MonitoringAction.StationStateAsking:
                        TryStationState();
                        break;
                }
            }
        }

        /// <summary>
        /// Records a step's result and clears the current action. PingOK and WatchdogConnectionOK
        /// start the next step at once through MonitoringDoAction, while the KO states and
        /// StationStateOK wait for the tick timer. After that, listeners are told and the updater
        /// status is checked.
        /// </summary>
        private void MonitoringUpdateState(MonitoringState monitoringState)
        {
            lock (_MonitoringSync)
            {
                _MonitoringState = monitoringState;
                _MonitoringCurrentAction = MonitoringAction.None;

                switch (_MonitoringState)
                {
                    case MonitoringState.None:
                        CloseWatchdogConnection();
                        break;

                    case MonitoringState.PingKO:
                        break;

                    case MonitoringState.PingOK:
                        MonitoringDoAction(MonitoringAction.WatchdogConnectionAsking);
                        break;

                    case MonitoringState.WatchdogConnectionKO:
                        break;

                    case MonitoringState.WatchdogConnectionOK:
                        MonitoringDoAction(MonitoringAction.StationStateAsking);
                        break;

                    case MonitoringState.StationStateKO:
                        break;

                    case MonitoringState.StationStateOK:
                        break;
                }
            }
            // Raised after this method's own lock block. Callers such as OnNetworkTimeout and the
            // tick handler may still hold _MonitoringSync at this point.
            FireOnStationStateModified(this, this);

            // Has an error on updater?
            if (!_IsNewUpdaterError)
            {
                lock (_StationInfoSync)
                {
                    if (_StationInfo != null)
                    {
                        // Only the updater process status triggers the event here. After firing,
                        // the latch stops repeats until UpdateARCStation clears it.
                        if (_StationInfo.Watchdog.UpdaterProcessStatus.Value != Status.RepliedOK)
                        {
                            _IsNewUpdaterError = true;
                            FireOnUpdaterError(this, this);
                        }
                    }
                }
            }
        }

        // Ping monitoring.

        private void TryPing()
        {
            // Replaces any ping still in flight, so at most one Ping object is active. Removing a
            // freshly built delegate works because delegates compare equal by target and method.
            lock (_MonitoringSync)
            {
                // Dispose ping if any
                if (_Ping != null)
                {
                    _Ping.PingCompleted -= new PingCompletedEventHandler(OnPingCompleted);

                    _Ping.Dispose();
                    _Ping = null;
                }

                // Launch a new ping
                _Ping = new Ping();
                _Ping.PingCompleted += new PingCompletedEventHandler(OnPingCompleted);
                // Asynchronous ping of the watchdog address with a 2000 ms timeout. The result
                // arrives on OnPingCompleted.
                _Ping.SendAsync(_WatchdogIpPort.Address, 2000, null);
            }
        }

        /// <summary>
        /// Disposes the finished Ping under the lock, then turns the reply into PingOK or PingKO
        /// outside it.
        /// </summary>
        private void OnPingCompleted(object sender, PingCompletedEventArgs e)
        {
            lock (_MonitoringSync)
            {
                // Dispose ping if any
                if (_Ping != null)
                {
                    _Ping.PingCompleted -= new PingCompletedEventHandler(OnPingCompleted);

                    _Ping.Dispose();
                    _Ping = null;
                }

                _MonitoringCurrentAction = MonitoringAction.None;
            }

            // The checks short-circuit, so Reply is read only for a ping that was neither
            // cancelled nor failed. A timed-out ping comes back with a non-success status and
            // gives PingKO.
            if (!e.Cancelled && e.Error == null && e.Reply.Status == IPStatus.Success)
                MonitoringUpdateState(MonitoringState.PingOK);
            else
                MonitoringUpdateState(MonitoringState.PingKO);
        }

        // TCP monitoring.

        private void OnNetworkTimeout(object stateInfo)
        {
            // Runs on a thread-pool thread 10 s after a watchdog request if no reply has disposed
            // the timer first.
            System.Diagnostics.Debug.WriteLine(DateTime.Now.ToLongTimeString() + ": Network Timeout ");
            lock (_MonitoringSync)
            {
                // Dispose timeout time if any
                if (_TimeoutTimer != null)
                {
                    // Change(-1, -1) stops the timer from firing again before it is disposed.
                    _TimeoutTimer.Change(-1, -1);
                    _TimeoutTimer.Dispose();
                    _TimeoutTimer = null;
                }

                // The timeout is mapped to the KO state of whichever request is pending. If
                // another action has started since, or none is pending, the timeout changes
                // nothing.
                if (_MonitoringCurrentAction == MonitoringAction.WatchdogConnectionAsking)
                {
                    MonitoringUpdateState(MonitoringState.WatchdogConnectionKO);
                }
                else if (_MonitoringCurrentAction == MonitoringAction.StationStateAsking)
                {
                    MonitoringUpdateState(MonitoringState.StationStateKO);
                }
            }
        }

        /// <summary>
        /// Each received watchdog object first cancels the pending timeout, then is dispatched by
        /// type. A hello moves the chain to WatchdogConnectionOK, which immediately sends the first
        /// state requests.
        /// </summary>
        private void WatchdogSocket_OnNetworkMessage(object sender, NetworkObjectReceivedEventArgs e)
        {
            lock (_MonitoringSync)
            {
                // Dispose timeout time if any
                if (_TimeoutTimer != null)
                {
                    _TimeoutTimer.Dispose();
                    _TimeoutTimer = null;
                }
            }

            // Hello reply
            if (e.Obj is NetworkMsgHello)
            {
                MonitoringUpdateState(MonitoringState.WatchdogConnectionOK);
            }
            else if (e.Obj is AdminMsgBase)
            {
                switch ((e.Obj as AdminMsgBase).AdminMsgType)
                {
                    case AdminMsgEnum.ARCStationState:
                        lock (_StationInfoSync)
                        {
                            // The new message replaces the old one under _StationInfoSync, so
                            // drawing code reading under that lock never sees a half-set value.
                            _StationInfo = (ARCStationStateMsg)e.Obj;
                        }
                        MonitoringUpdateState(MonitoringState.StationStateOK);
                        break;

                    case AdminMsgEnum.ARCDevicesState:
                        // Devices data is kept only if a configuration is known and the message's
                        // configuration ID matches it. For example, if mismatches start at
                        // 12:00:00, the first mismatched message after 12:00:10 re-requests the
                        // configuration, and so does every later mismatch, because the match time
                        // is not updated.
                        bool validInfo = false;
                        lock (_ConfigurationSync)
                        {
                            if (_Configuration != null)
                            {
                                ARCDevicesStateMsg stationDevicesState = (ARCDevicesStateMsg)e.Obj;
                                // Is the id the same ?
                                if (stationDevicesState.ConfigurationID == _Configuration.ID)
                                {
                                    lock (_StationDevicesInfoSync)
                                    {
                                        _LastConfigDeviceStateIDMatch = System.DateTime.Now;
                                        _StationDevicesInfo = stationDevicesState;
                                        validInfo = true;
                                    }
                                    // Raised while _ConfigurationSync is still held.
                                    FireOnStationDevicesStateModified(this, this);
                                }
                                else
                                {
                                    // Check for mismatch since a certain time.
                                    if (System.DateTime.Now.Subtract(_LastConfigDeviceStateIDMatch) > new TimeSpan(0, 0, 10))
                                        _WatchdogClient.SendObject(new ConfigCmdGetConfiguration(_User.Name));
                                }
                            }
                        }

                        // Any rejected devices message clears the cache, so rows show "No
                        // Information" until matching data arrives.
                        if (!validInfo)
                        {
                            lock (_StationDevicesInfoSync)
                            {
                                _StationDevicesInfo = null;
                            }
                        }
                        break;

                    // A new configuration object is filled and assigned only once LoadXml returns.
                    // If parsing throws, the previous configuration stays in place and no event is
                    // raised.
                    case AdminMsgEnum.Configuration:
                        lock (_ConfigurationSync)
                        {
                            try
                            {
                                ARCStationConfiguration configuration = new ARCStationConfiguration();
                                ARCEngineExecutionContext executionContext = new ARCEngineExecutionContext(System.Guid.Empty, false, _PluginsSearchPathList, configuration);
                                configuration.LoadXml((e.Obj as ARCStationConfigurationMsg).Configuration, executionContext);
                                _Configuration = configuration;
                                FireOnStationConfigurationUpdated(this, this);
                            }
                            catch
                            {
                            }
                        }
                        break;

                    // Stores the reply before setting the event, so the thread waiting in
                    // TestConfiguration reads the new value when it wakes.
                    case AdminMsgEnum.TestConfigurationResponse:
                        _TestConfigResponse = e.Obj as ConfigMsgTestConfigurationResponse;
                        _TestConfigEvent.Set();
                        break;

                    case AdminMsgEnum.SetConfigurationResponse:
                        _SetConfigResponse = e.Obj as ConfigMsgSetConfigurationResponse;
                        _SetConfigEvent.Set();
                        break;
                }
            }
        }

        /// <summary>
        /// Runs every _RefreshRate milliseconds on a thread-pool thread. When idle, it chooses the
        /// next step from the last state. In StationStateOK it asks for state again, which is what
        /// makes the polling repeat.
        /// </summary>
        private void OnTickTimerStationState(object sender, ElapsedEventArgs e)
        {
            lock (_MonitoringSync)
            {
                // Restart if current action is none.
                if (_MonitoringCurrentAction == MonitoringAction.None)
                {
                    // PingKO and WatchdogConnectionKO start over from a ping, and StationStateKO
                    // only reopens the watchdog connection. None, PingOK and WatchdogConnectionOK
                    // start nothing here and rely on the 20 s check below.
                    switch (_MonitoringState)
                    {
                        case MonitoringState.PingKO:
                            MonitoringDoAction(MonitoringAction.Pinging);
                            break;
                        case MonitoringState.WatchdogConnectionKO:
                            MonitoringDoAction(MonitoringAction.Pinging);
                            break;
                        case MonitoringState.StationStateKO:
                            MonitoringDoAction(MonitoringAction.WatchdogConnectionAsking);
                            break;
                        case MonitoringState.StationStateOK:
                            MonitoringDoAction(MonitoringAction.StationStateAsking);
                            break;
                    }
                }

                // Restart if the current action exceed the time.
                if (System.DateTime.Now.Subtract(_LastMonitoringActionTime) > new TimeSpan(0, 0, 20))
                    MonitoringDoAction(MonitoringAction.Pinging);
            }
        }

        // Network methods.

        private void TryWatchdogConnection()
        {
            // Opens the watchdog link and arms the 10 s timeout, and the hello reply then moves
            // the chain on. If the link is already connected, the chain restarts from a ping, and
            // that ping closes the link first.
            if (!_WatchdogClient.Connected)
            {
                // Open connection
                _WatchdogClient.Start(_WatchdogIpPort, true);

                // One-shot timer: due in 10,000 ms with period -1, so it fires once.
                lock (_MonitoringSync)
                {
                    // Start network timeout timer.
                    _TimeoutTimer = new System.Threading.Timer(OnNetworkTimeout, _MonitoringState, 10000, -1);
                }
            }
            else
                MonitoringDoAction(MonitoringAction.Pinging);
        }

        /// <summary>
        /// Sends the polling requests over an open link and arms the 10 s timeout for the reply. A
        /// dropped link sends the chain back to pinging.
        /// </summary>
        private void TryStationState()
        {
            if (_WatchdogClient.Connected)
            {
                // Ask configuration if not known yet
                lock (_ConfigurationSync)
                {
                    // The configuration is requested on every poll until one has parsed, because
                    // devices data is rejected without it.
                    if (_Configuration == null)
                        _WatchdogClient.SendObject(new ConfigCmdGetConfiguration(_User.Name));
                }

                // Ask repeterly.
                _WatchdogClient.SendObject(new MonitoringCmdAskArcStationState(_User.Name));

                // Only required if on monitoring level 2.
                if (_AskDevicesStateCounter > 0)
                {
                    // Device states are requested only while at least one devices-state listener
                    // is registered.
                    _WatchdogClient.SendObject(new MonitoringCmdAskArcDevicesState(_User.Name));
                }

                lock (_MonitoringSync)
                {
                    // Start network timeout timer.
                    _TimeoutTimer = new System.Threading.Timer(OnNetworkTimeout, _MonitoringState, 10000, -1);
                }
            }
            else
                MonitoringDoAction(MonitoringAction.Pinging);
        }

        /// <summary>
        /// Besides stopping the client, it disables the tick timer, so nothing restarts until a
        /// Pinging step turns the timer back on. It also drops the cached state message.
        /// </summary>
        private void CloseWatchdogConnection()
        {
            // Disable timer state.
            _TickTimerStationState.Enabled = false;

            // Close watchdog.
            if (_WatchdogClient != null)
                _WatchdogClient.Stop();

            // Clear previous infos.
            lock (_StationInfoSync)
            {
                _StationInfo = null;
            }
        }

        /// <summary>
        /// Sent only over a connected watchdog link. Otherwise the request is dropped.
        /// </summary>
        public void AskClearErrorCriticalCounters()
        {
            if (_WatchdogClient.Connected)
            {
                _WatchdogClient.SendObject(new MonitoringCmdClearErrorCriticalCounters(_User.Name));
            }
        }

        #endregion

        #region Config operations

        /// <summary>
        /// Sends a configuration for testing and blocks the caller for up to timeout milliseconds.
        /// The event is reset before sending, so an earlier reply cannot satisfy this wait. It
        /// returns null when the link is down or no reply arrives in time.
        /// </summary>
        public ConfigMsgTestConfigurationResponse TestConfiguration(string configuration, int timeout)
        {
            ConfigMsgTestConfigurationResponse response = null;
            if (_WatchdogClient.Connected)
            {
                _TestConfigEvent.Reset();
                _WatchdogClient.SendObject(new ConfigCmdTestConfiguration(_User.Name, configuration));
                if (_TestConfigEvent.WaitOne(timeout, false))
                    response = _TestConfigResponse;
            }
            return response;
        }

        /// <summary>
        /// Same blocking request-and-reply pattern as TestConfiguration, using the
        /// set-configuration command, event and response field.
        /// </summary>
        public ConfigMsgSetConfigurationResponse SetConfiguration(string configuration, int timeout)
        {
            ConfigMsgSetConfigurationResponse response = null;
            if (_WatchdogClient.Connected)
            {
                _SetConfigEvent.Reset();
                _WatchdogClient.SendObject(new ConfigCmdSetConfiguration(_User.Name, configuration));
                if (_SetConfigEvent.WaitOne(timeout, false))
                    response = _SetConfigResponse;
            }
            return response;
        }

        #endregion

        #region Level3 monitoring

        public bool Level3Running
        {
            get { return _Level3Running; }
        }

        /// <summary>
        /// Only starts the engine-port client. Level3Running becomes true later, when the engine's
        /// hello arrives.
        /// </summary>
        public void StartLevel3Monitoring()
        {
            lock (_MonitoringLevel3Sync)
            {
                _Level3Client.Start(_EngineIpPort, true);
            }
        }

        /// <summary>
        /// Unregisters every registered device, clears the list, waits 200 ms, then stops the
        /// client. All of this happens under the level-3 lock.
        /// </summary>
        public void StopLevel3Monitoring()
        {
            lock (_MonitoringLevel3Sync)
            {
                _Level3Running = false;

                // UnRegister all devices
                foreach (string deviceName in _MonitoredDevices)
                    _Level3Client.SendObject(new MonitoringCmdUnRegisterForEvents(_User.Name, deviceName));
                _MonitoredDevices.Clear();

                Thread.Sleep(200);
                _Level3Client.Stop();
            }
        }

        /// <summary>
        /// The clear command is sent only for a device listed in the cached devices message.
        /// </summary>
        public void ClearDeviceCountersLevel3(string deviceName)
        {
            if (_StationDevicesInfo.DeviceStateList.ContainsKey(deviceName))
                _Level3Client.SendObject(new MonitoringCmdClearDeviceCounters(_User.Name, deviceName));
        }

        /// <summary>
        /// Registers a device once, and only if the cached devices message lists it. The lock order
        /// is level-3, then devices.
        /// </summary>
        public void AddMonitoringLevel3(string deviceFullName)
        {
            lock (_MonitoringLevel3Sync)
            {
                lock (_StationDevicesInfoSync)
                {
                    // Check if already registered, device exist
                    if (!_MonitoredDevices.Contains(deviceFullName) && _StationDevicesInfo.DeviceStateList.ContainsKey(deviceFullName))
                    {
                        _MonitoredDevices.Add(deviceFullName);
                        _Level3Client.SendObject(new MonitoringCmdRegisterForEvents(_User.Name, deviceFullName));
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters only devices that were registered, so repeated calls send a single command.
        /// </summary>
        public void RemoveMonitoringLevel3(string deviceFullName)
        {
            lock (_MonitoringLevel3Sync)
            {
                lock (_StationDevicesInfoSync)
                {
                    // Check if already registered
                    if (_MonitoredDevices.Contains(deviceFullName))
                    {
                        _MonitoredDevices.Remove(deviceFullName);
                        _Level3Client.SendObject(new MonitoringCmdUnRegisterForEvents(_User.Name, deviceFullName));
                    }
                }
            }
        }

        /// <summary>
        /// Event messages are passed on to level-3 listeners, and a hello marks level-3 monitoring
        /// as running. Other objects are ignored.
        /// </summary>
        private void Levl3Monitoring_NetworkObjectReceived(object sender, NetworkObjectReceivedEventArgs e)
        {
            // Modified station event state message
            if (e.Obj is ARCEventStateMsg)
            {
                FireOnLevel3(e.Obj as ARCEventStateMsg);
            }
            // Hello reply 
            else if (e.Obj is NetworkMsgHello)
            {
                _Level3Running = true;
            }
        }

        public void AddOnLevel3EventHandler(EventHandler<ARCStationMonitoringLevel3EventArgs> handler)
        {
            lock (_EventLevel3HandlerSync)
            {
                _OnLevel3Event += handler;
            }
        }

        public void RemoveOnLevel3EventHandler(EventHandler<ARCStationMonitoringLevel3EventArgs> handler)
        {
            lock (_EventLevel3HandlerSync)
            {
                _OnLevel3Event -= handler;
            }
        }

        /// <summary>
        /// Unpacks the event message into the device name, the message's runtime type name, its
        /// monitoring text, its timestamp and its mode, then raises the event under
        /// _EventLevel3HandlerSync.
        /// </summary>
        protected void FireOnLevel3(ARCEventStateMsg msg)
        {
            lock (_EventLevel3HandlerSync)
            {
                if (_OnLevel3Event != null)
                {
                    _OnLevel3Event(this,
                                    new ARCStationMonitoringLevel3EventArgs(this,
                                                                                msg.Name,
                                                                                msg.Msg.GetType().Name,
                                                                                msg.Msg.GetMonitoringMessage(),
                                                                                msg.Msg.TimeStamp,
                                                                                msg.Mode));
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the wait handles, the ping, both timers and both network clients. It does not
        /// set _Closing or unregister level-3 devices; StopARCStation does that.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_TestConfigEvent != null)
                    _TestConfigEvent.Close();
                if (_SetConfigEvent != null)
                    _SetConfigEvent.Close();

                if (_Ping != null)
                    _Ping.Dispose();
                if (_TimeoutTimer != null)
                    _TimeoutTimer.Dispose();

                if (_TickTimerStationState != null)
                    _TickTimerStationState.Dispose();

                if (_WatchdogClient != null)
                    _WatchdogClient.Dispose();
                if (_Level3Client != null)
                    _Level3Client.Dispose();
            }
        }

        /// <summary>
        /// Standard dispose pattern. Finalization is suppressed because this class has no finalizer
        /// work left once Dispose(true) has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Plain holder for the bitmaps the drawing methods pick from. The caller fills the public
        /// fields, and a field left null makes the drawing call that uses it throw into that
        /// method's catch.
        /// </summary>
        public class ARCStationRes
        {
            public Bitmap BmpNoInfo;
            public Bitmap BmpConnected;
            public Bitmap BmpDisconnected;
            public Bitmap BmpFlagRed32;
            public Bitmap BmpFlagRed16;
            public Bitmap BmpFlagGreen32;
            public Bitmap BmpFlagGreen16;
            public Bitmap BmpCheckBoxChecked;
            public Bitmap BmpCheckBoxUnchecked;
            public Bitmap BmpFlagPoleGreen16;
            public Bitmap BmpFlagPoleRed16;
            public Bitmap BmpFlagPoleOran16;
            public Bitmap BmpFlagPoleJaun16;
            public Bitmap BmpFlagPoleBleu16;
            public Bitmap BmpFlagPoleMauv16;

            public ARCStationRes()
            {
            }
        }
    }
}
