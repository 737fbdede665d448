using System;
using System.Globalization;
using System.IO;
using System.Threading;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine.Example
{
    /// <summary>
    /// Runs the main flow of the library on 127.0.0.1, doing only the callers' part:
    /// 1. loads station.xml (beside the program) with ARCStationConfiguration, saves it as .dat
    ///    to a temp folder and loads that back;
    /// 2. plays the station's watchdog with a NetworkServer that answers the admin commands;
    /// 3. monitors it with an ARCStation, as the admin console does, and prints what arrives.
    /// Usage: EVTAVAN.ARC.Engine.Example.exe [watchdogPort] [timeoutSeconds]
    /// The watchdog port defaults to the configuration's MonitoringPort.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int code = Run(args);
            // On failure a library thread may outlive Stop (a NetworkServer whose port is taken
            // retries its bind every minute), so leave without waiting for it.
            if (code != 0)
                Environment.Exit(code);
            return code;
        }

        private static int Run(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // LoadAssembly concatenates search path and file name, so the path ends with a separator.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                folder += Path.DirectorySeparatorChar;
            string[] searchPath = new string[] { folder };
            string tempFolder = Path.Combine(Path.GetTempPath(), "arc-example-" + Guid.NewGuid().ToString("N"));
            NetworkServer watchdog = null;
            ARCStation station = null;
            try
            {
                // 1. Configuration: XML file -> encrypted .dat -> loaded back.
                ARCStationConfiguration xmlConfig = new ARCStationConfiguration();
                xmlConfig.LoadXml(File.ReadAllText(folder + "station.xml"),
                    new ARCEngineExecutionContext(Guid.Empty, false, searchPath, xmlConfig));
                Directory.CreateDirectory(tempFolder);
                string configFile = Path.Combine(tempFolder, "station.xml");
                xmlConfig.Save(configFile);
                ARCStationConfiguration config = new ARCStationConfiguration();
                config.Load(configFile, new ARCEngineExecutionContext(Guid.Empty, false, searchPath, config));
                Console.WriteLine("Configuration '{0}' (ID {1}) loaded from station.xml, saved to and loaded from {2}: {3} devices",
                    config.ARCStationName, config.ID, Path.ChangeExtension(configFile, ".dat"), config.Devices.DeviceStateList.Keys.Count);

                int port = Convert.ToInt32(args.Length > 0 ? args[0] : config.Properties.Read(ARCStationConfiguration.PropertyNames.MonitoringPort), CultureInfo.InvariantCulture);
                if (port <= 0 || port > 65535)
                    throw new ArgumentException("the watchdog port must be from 1 to 65535");
                int timeoutMs = 1000 * (args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 30);

                // 2. The watchdog: answers the admin commands from the loaded configuration.
                watchdog = new NetworkServer(port, false);
                NetworkServer server = watchdog;
                watchdog.OnNetworkObjectReceived += delegate (object sender, NetworkObjectReceivedEventArgs e)
                {
                    AdminCmdBase cmd = e.Obj as AdminCmdBase;
                    if (cmd != null)
                        Answer(server, e.ClientId, cmd, config);
                };
                watchdog.Start();
                Console.WriteLine("Watchdog started on port {0}", port);

                // 3. The admin console's side: monitor the station on 127.0.0.1.
                station = new ARCStation(config.ID, true, "127.0.0.1", port, port, config.ARCStationName,
                    new ARCStation.ARCStationRes(), 1000, searchPath, new User("admin", string.Empty, UserRoleEnum.Administrators));
                // A devices-state subscriber makes the station ask for devices state (monitoring level 2).
                station.AddOnStationDevicesStateModifiedEventHandler(delegate { });
                ARCStation monitor = station;
                if (!Wait(delegate { return monitor.StationInfo != null; }, timeoutMs, "station state")
                    || !Wait(delegate { return monitor.Configuration != null; }, timeoutMs, "configuration")
                    || !Wait(delegate { return monitor.StationDevicesInfo != null; }, timeoutMs, "devices state"))
                    return 1;
                Print(station);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
            finally
            {
                if (station != null)
                {
                    station.StopARCStation();
                    station.Dispose();
                }
                // Stopped but not disposed: the accept still pending when the listener closes
                // completes afterwards and signals the server's accept event.
                if (watchdog != null)
                    watchdog.Stop();
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// The watchdog's reply to one admin command.
        /// </summary>
        private static void Answer(NetworkServer server, uint clientId, AdminCmdBase cmd, ARCStationConfiguration config)
        {
            Console.WriteLine("Watchdog <- {0} ({1})", cmd.AdminCommand, cmd.UserName);
            switch (cmd.AdminCommand)
            {
                case AdminCmdEnum.AskConfiguration:
                    server.SendObject(clientId, new ARCStationConfigurationMsg(config.GetXml()));
                    break;
                case AdminCmdEnum.AskArcStationState:
                    ARCStationStateMsg state = new ARCStationStateMsg();
                    state.Watchdog.WatchdogProcessStatus.Value = Status.RepliedOK;
                    state.Watchdog.UpdaterProcessStatus.Value = Status.RepliedOK;
                    state.Watchdog.EngineProcessStatus.Value = Status.RepliedOK;
                    state.Engine.IOsQuantityDeclared = config.Devices.IODevices.Count;
                    state.Engine.ReadersQuantityDeclared = config.Devices.Readers.Count;
                    state.Engine.ProdLinesQuantityDeclared = config.Devices.ProdLines.Count;
                    state.Engine.ClientsQuantityDeclared = config.Devices.Clients.Count;
                    server.SendObject(clientId, state);
                    break;
                case AdminCmdEnum.AskArcDevicesState:
                    ARCDevicesStateMsg devices = new ARCDevicesStateMsg();
                    devices.ConfigurationID = config.ID;
                    devices.DeviceStateList = config.Devices.DeviceStateList;
                    lock (config.Devices.DeviceStateListSync)
                        server.SendObject(clientId, devices);
                    break;
            }
        }

        private static bool Wait(Func<bool> arrived, int timeoutMs, string what)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!arrived())
            {
                if (DateTime.Now > deadline)
                {
                    Console.Error.WriteLine("Error: no {0} arrived within {1} s", what, timeoutMs / 1000);
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Prints what the ARCStation received, taking the locks it offers to readers.
        /// </summary>
        private static void Print(ARCStation station)
        {
            lock (station.StationInfoSync)
            {
                ARCStationStateMsg info = station.StationInfo;
                Console.WriteLine("Station state: watchdog {0}, updater {1}, engine {2}; declared IOs {3}, readers {4}, lines {5}, clients {6}",
                    info.Watchdog.WatchdogProcessStatus.Value, info.Watchdog.UpdaterProcessStatus.Value, info.Watchdog.EngineProcessStatus.Value,
                    info.Engine.IOsQuantityDeclared, info.Engine.ReadersQuantityDeclared, info.Engine.ProdLinesQuantityDeclared, info.Engine.ClientsQuantityDeclared);
            }
            lock (station.ConfigurationSync)
            {
                lock (station.StationDevicesInfoSync)
                {
                    Console.WriteLine("Configuration: {0} (ID {1})", station.Configuration.ARCStationName, station.Configuration.ID);
                    foreach (string name in station.StationDevicesInfo.DeviceStateList.Keys)
                    {
                        ARCDeviceState device = station.StationDevicesInfo.DeviceStateList[name];
                        Console.WriteLine("Device {0,-22} {1,-16} {2}", name, device.DeviceType, device.Connected ? "connected" : "not connected");
                    }
                }
            }
        }
    }
}
