/*
 * Tests an ARCStation admin client against a watchdog and, in one test, an engine, both played by
 * Peer servers on loopback ports. Each test loads a configuration with one dummy reader unit and
 * starts a watchdog Peer that answers by command type. It then creates the station pointed at that
 * Peer, polls with Until for the expected events or state, and stops and disposes the station in
 * finally. Peer keeps every object it receives, so tests can also assert on what the station sent.
 * The engine port is the configuration's MonitoringPort key, so the station and an engine Peer
 * meet on the same port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class AdminStationTests
    {
        /// <summary>
        /// Directory of the loaded engine assembly, with a trailing slash; used both to load the
        /// configuration and to build the station.
        /// </summary>
        static readonly string[] PluginPaths = { Path.GetDirectoryName(typeof(ARCStation).Assembly.Location) + "/" };

        [Fact]
        public void AdminConsoleGetsStationStateConfigurationAndDeviceStates()
        {
            string xml;
            var config = StationConfig(out xml);
            using (var watchdog = Watchdog(xml, config, config.ID, true))
            {
                ARCStation station = NewStation(watchdog.Port, EnginePort(config), 300);
                // Counted with Interlocked so increments from the handlers and reads from the test
                // thread see the same value.
                int stateEvents = 0, configEvents = 0, deviceEvents = 0;
                station.AddOnStationStateModifiedEventHandler((s, e) => Interlocked.Increment(ref stateEvents));
                station.AddOnStationConfigurationUpdatedEventHandler((s, e) => Interlocked.Increment(ref configEvents));
                station.AddOnStationDevicesStateModifiedEventHandler((s, e) => Interlocked.Increment(ref deviceEvents));
                try
                {
                    // Only the device event is awaited; by the time it arrives, the state and
                    // configuration events are asserted to have come too.
                    Until(() => deviceEvents > 0, 10);
                    Assert.True(stateEvents > 0 && configEvents > 0);
                    Assert.Equal(config.ID, station.Configuration.ID);
                    Assert.True(station.Configuration.Devices.Contains("R1\\U1"));
                    Assert.Equal(Status.RepliedOK, station.StationInfo.Watchdog.EngineProcessStatus.Value);
                    Assert.True(station.StationDevicesInfo.DeviceStateList.ContainsKey("R1\\U1"));
                    // With every watchdog status RepliedOK, the left monitor text is expected to
                    // be empty.
                    Assert.Equal("", station.GetLeftTextMonitor1());
                }
                finally { Close(station); }
            }
        }

        [Fact]
        public void DeviceStatesOfAnotherConfigurationAreDropped()
        {
            string xml;
            var config = StationConfig(out xml);
            // The watchdog tags its device states with a fresh GUID instead of the loaded
            // configuration's ID.
            using (var watchdog = Watchdog(xml, config, Guid.NewGuid().ToString(), true))
            {
                ARCStation station = NewStation(watchdog.Port, EnginePort(config), 300);
                int deviceEvents = 0;
                station.AddOnStationDevicesStateModifiedEventHandler((s, e) => Interlocked.Increment(ref deviceEvents));
                try
                {
                    // Waiting for at least three device-state requests gives the station several
                    // replies it could have accepted, so zero events and a null StationDevicesInfo
                    // mean each was dropped.
                    Until(() => station.Configuration != null && watchdog.Count<MonitoringCmdAskArcDevicesState>() >= 3, 10);
                    Assert.Equal(0, deviceEvents);
                    Assert.Null(station.StationDevicesInfo);
                }
                finally { Close(station); }
            }
        }

        [Fact]
        public void WithoutWatchdogTheStationReportsItCannotConnectToIt()
        {
            // Both ports are free ones with nothing listening, so there is no watchdog to reach.
            ARCStation station = NewStation(Loopback.FreePort(), Loopback.FreePort(), 3000);
            string text = null;
            // The station gives up on the watchdog connection after its own 10 s timeout.
            station.AddOnStationStateModifiedEventHandler((s, e) =>
            {
                // Only the state whose text contains ":WatchdogConnectionKO" is captured; earlier
                // state changes are ignored.
                if (e.ArcStation.ToString().Contains(":WatchdogConnectionKO"))
                    text = e.ArcStation.GetLeftTextMonitor1();
            });
            try
            {
                // The 25 s limit leaves room for the station's own timeout before the KO state
                // appears.
                Until(() => text != null, 25);
                Assert.Equal(" Ping OK. Trying to connect to ARC Station Watchdog", text);
                // No state message ever arrives, so StationInfo stays null.
                Assert.Null(station.StationInfo);
            }
            finally { Close(station); }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TestAndSetConfigurationReturnTheWatchdogResponseOrNullAfterTheTimeout(bool watchdogAnswers)
        {
            string xml;
            var config = StationConfig(out xml);
            // With watchdogAnswers false, the Peer returns null for test and set commands and so
            // sends nothing back.
            using (var watchdog = Watchdog(xml, config, config.ID, watchdogAnswers))
            {
                ARCStation station = NewStation(watchdog.Port, EnginePort(config), 300);
                try
                {
                    Until(() => station.StationInfo != null, 10);
                    // Given 1000 as the timeout; when the watchdog stays silent, both calls are
                    // expected to return null.
                    ConfigMsgTestConfigurationResponse tested = station.TestConfiguration("<Config/>", 1000);
                    ConfigMsgSetConfigurationResponse set = station.SetConfiguration("<Config/>", 1000);
                    // The watchdog puts the sent configuration into ErrorMessage, so a match
                    // proves the response belongs to this request.
                    Assert.Equal(watchdogAnswers ? "tested <Config/>" : null, tested == null ? null : tested.ErrorMessage);
                    Assert.Equal(watchdogAnswers ? "set <Config/>" : null, set == null ? null : set.ErrorMessage);
                }
                finally { Close(station); }
            }
        }

        [Fact]
        public void Level3MonitoringRegistersWithTheEngineAndReceivesItsDeviceEvents()
        {
            string xml;
            var config = StationConfig(out xml);
            using (var watchdog = Watchdog(xml, config, config.ID, true))
            using (var engine = new Peer(null, EnginePort(config)))
            {
                // The engine Peer is built with no answer function, so it only records what the
                // station sends.
                ARCStation station = NewStation(watchdog.Port, engine.Port, 300);
                // A device-state subscriber makes the station ask for device states, which level 3 needs.
                station.AddOnStationDevicesStateModifiedEventHandler((s, e) => { });
                ARCStationMonitoringLevel3EventArgs level3 = null;
                station.AddOnLevel3EventHandler((s, e) => level3 = e);
                try
                {
                    Until(() => station.StationDevicesInfo != null, 10);
                    station.StartLevel3Monitoring();
                    Until(() => station.Level3Running, 10);
                    // R9\U9 is not in the configuration; the first recorded registration must be
                    // for R1\U1.
                    station.AddMonitoringLevel3("R9\\U9");
                    station.AddMonitoringLevel3("R1\\U1");

                    Until(() => engine.Count<MonitoringCmdRegisterForEvents>() > 0, 10);
                    var register = engine.First<MonitoringCmdRegisterForEvents>();
                    // The user name comes from the User given in NewStation.
                    Assert.Equal(new[] { "admin", "R1\\U1" }, new[] { register.UserName, register.DeviceFullName });

                    // Acting as the engine, the test pushes a tag-read event for R1\U1 to every
                    // connected client; the station should turn it into level 3 event args.
                    engine.Server.BroadcastObject(new ARCEventStateMsg(PluginTypeEnum.ReaderUnit, "R1\\U1", EventMode.Output,
                                                                        new ReaderUnitMsgTagRead("E200", "R1", "U1", "", "")));
                    Until(() => level3 != null, 10);
                    Assert.Equal("R1\\U1", level3.ElementName);
                    Assert.Equal("ReaderUnitMsgTagRead", level3.EventName);
                    Assert.StartsWith("Data: E200", level3.EventParameter);
                    Assert.Equal(EventMode.Output, level3.Mode);
                }
                finally
                {
                    // Level 3 monitoring is stopped before the station is closed.
                    station.StopLevel3Monitoring();
                    Close(station);
                }
            }
        }

        /// <summary>
        /// A station with one dummy reader and its unit; the monitoring (engine) port is a free one. The plug-in
        /// assembly is named by the full path of the loaded engine: the test runner shadow-copies it, and the bare
        /// file name would load the second copy in the current directory, whose types are not the engine's.
        /// </summary>
        static ARCStationConfiguration StationConfig(out string xml)
        {
            // Each call makes a fresh GUID ID and a free MonitoringPort, so tests do not share an
            // engine port.
            xml = "<Config xmlns=\"http://EVTAVAN.ARC.Engine.Config\"><AppSettings>"
                + "<Key name=\"ID\">" + Guid.NewGuid() + "</Key><Key name=\"MonitoringPort\">" + Loopback.FreePort() + "</Key></AppSettings>"
                + "<RFIDReaders><RFIDReader name=\"R1\" displayName=\"Reader 1\" assembly=\"" + typeof(ARCStation).Assembly.Location
                + "\" type=\"EVTAVAN.ARC.Engine.Configuration.DeviceControls.DummyReader\">"
                + "<ReaderUnit name=\"U1\" displayName=\"Unit 1\" IOType=\"None\"><NoIO param1=\"\" param2=\"\"/></ReaderUnit>"
                + "</RFIDReader></RFIDReaders></Config>";
            var config = new ARCStationConfiguration();
            // Loaded with an execution context over the same plug-in paths and the configuration
            // itself.
            config.LoadXml(xml, new ARCEngineExecutionContext(Guid.Empty, false, PluginPaths, config));
            return config;
        }

        static int EnginePort(ARCStationConfiguration config)
        {
            return int.Parse(config.Properties.Read("MonitoringPort"));
        }

        static ARCStation NewStation(int watchdogPort, int enginePort, int refreshRate)
        {
            return new ARCStation("S1", true, "127.0.0.1", enginePort, watchdogPort, "Station 1", new ARCStation.ARCStationRes(),
                                  refreshRate, PluginPaths, new User("admin", "", UserRoleEnum.Administrators));
        }

        static void Close(ARCStation station)
        {
            // The station is stopped before it is disposed.
            station.StopARCStation();
            station.Dispose();
        }

        /// <summary>A watchdog played by the test: it answers with the configuration, the station state and the device states.</summary>
        static Peer Watchdog(string xml, ARCStationConfiguration config, string devicesConfigId, bool answersConfigCommands)
        {
            // Commands the branches below do not match get null, which Peer treats as "send no
            // reply".
            return new Peer(cmd =>
            {
                if (cmd is ConfigCmdGetConfiguration)
                    return new ARCStationConfigurationMsg(xml);
                if (cmd is MonitoringCmdAskArcStationState)
                {
                    var state = new ARCStationStateMsg();
                    // All three watchdog statuses are RepliedOK, which the first test reads back
                    // from StationInfo.
                    state.Watchdog.EngineConnectionStatus.Value = Status.RepliedOK;
                    state.Watchdog.EngineProcessStatus.Value = Status.RepliedOK;
                    state.Watchdog.UpdaterProcessStatus.Value = Status.RepliedOK;
                    return state;
                }
                if (cmd is MonitoringCmdAskArcDevicesState)
                    return new ARCDevicesStateMsg { ConfigurationID = devicesConfigId, DeviceStateList = config.Devices.DeviceStateList };
                if (cmd is ConfigCmdTestConfiguration && answersConfigCommands)
                    return new ConfigMsgTestConfigurationResponse(true, "tested " + ((ConfigCmdTestConfiguration)cmd).Configuration);
                if (cmd is ConfigCmdSetConfiguration && answersConfigCommands)
                    return new ConfigMsgSetConfigurationResponse(true, "set " + ((ConfigCmdSetConfiguration)cmd).Configuration);
                return null;
            }, Loopback.FreePort());
        }


        static void Until(Func<bool> condition, int seconds)
        {
            // Checks the condition before the deadline, so a condition that is already true passes
            // at once; otherwise it polls every 50 ms and fails the test with "timed out".
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>A NetworkServer on 127.0.0.1 that records what it receives and sends back the answer, if any.</summary>
        sealed class Peer : IDisposable
        {
            public readonly NetworkServer Server;
            public readonly int Port;
            /// <summary>
            /// Filled by the receive handler and read by the test thread, so each access takes a
            /// lock on this list.
            /// </summary>
            readonly List<object> _received = new List<object>();

            public Peer(Func<object, object> answer, int port)
            {
                Port = port;
                Server = new NetworkServer(port, false);
                Server.OnNetworkObjectReceived += (s, e) =>
                {
                    // The object is recorded before any reply goes out, so Count already includes
                    // a command whose reply is still being sent.
                    lock (_received) _received.Add(e.Obj);
                    object reply = answer == null ? null : answer(e.Obj);
                    if (reply != null)
                        Server.SendObject(e.ClientId, reply);
                };
                Server.Start();
            }

            public int Count<T>()
            {
                lock (_received) return _received.OfType<T>().Count();
            }

            public T First<T>()
            {
                // Throws if nothing of type T was received; the tests wait for Count to be above
                // zero first.
                lock (_received) return _received.OfType<T>().First();
            }

            public void Dispose()
            {
                // The server is stopped before it is disposed.
                Server.Stop();
                Server.Dispose();
            }
        }
    }
}
