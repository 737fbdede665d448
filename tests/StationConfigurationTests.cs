/*
 * Tests that ARCStationConfiguration turns a station XML into a tree of plug-ins. The tests check
 * that the tree keeps its I/O bindings and client subscriptions when a plug-in is renamed or
 * retyped, that the XML round-trips through a saved file, and that a faulty XML fails with its own
 * ArcException message. A shared template is filled in by StationXml and loaded through Load,
 * using a context from Context. Each test then inspects Devices or the text of GetXml. Loading
 * GetXml output again is how the tests show that edits survive a save.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using EVTAVAN.ARC.Engine.Configuration;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class StationConfigurationTests
    {
        // One plug-in of every kind, all Dummy* classes of the engine: an IO device with two
        // ports, a reader whose unit U1 has a filter and starts/stops on those ports, a production
        // line with a module and a client with a filter subscribed to R1\U1, to R1, to PL1 and to
        // PL1\M1.
        internal const string Xml = @"<Config xmlns='http://EVTAVAN.ARC.Engine.Config'>
 <AppSettings><Key name='ID'>6d3f0c52-2f4e-4f7e-9a51-7d1c2b3a4e5f</Key><Key name='MonitoringPort'>12499</Key></AppSettings>
 <IODevices><IODevice name='IO1' assembly='$A' type='$T.DummyIODevice'>
  <Port name='In1' type='FixedIn' direction='In'/><Port name='In2' type='FixedIn' direction='In'/></IODevice></IODevices>
 <RFIDReaders><RFIDReader name='R1' assembly='$A' type='$T.DummyReader'>
  <ReaderUnit name='U1' IOType='IOStartStop'><IOStart IOPort='$PORT1' triggerState='On'/><IOStop IOPort='IO1\In2' triggerState='Off' timeout='5'/>
   <ReaderFilter name='F1' assembly='$A' type='$T.DummyUnitFilter'/></ReaderUnit>
  <ReaderUnit name='U2' IOType='None'><NoIO/></ReaderUnit></RFIDReader></RFIDReaders>
 <ProdLines><ProdLine name='PL1' assembly='$A' type='$T.DummyProductionLine'><Module name='M1' type='DummyModule'/></ProdLine></ProdLines>
 <Clients><Client name='C1' assembly='$A' type='$T.$CLIENT' monitored='True'><ClientFilter name='CF1' assembly='$A' type='$T.DummyClientFilter'/>
  <Subscription item='R1' subItem='U1'/><Subscription item='R1' subscribeItem='True'/>
  <Subscription item='PL1' subscribeItem='True'/><Subscription item='PL1' subItem='M1'/></Client></Clients>
</Config>";

        /// <summary>
        /// Fills the template's placeholders. $A becomes the file name of the engine assembly's
        /// manifest module, and $T becomes the namespace of the Dummy classes. $PORT1 becomes the
        /// start port of R1\U1 and $CLIENT the client's class, so one template can be made faulty
        /// with a port that doesn't exist or a type that isn't there.
        /// </summary>
        internal static string StationXml(string port1 = @"IO1\In1", string clientType = "DummyClient")
        {
            return Xml.Replace("$A", typeof(ARCStationConfiguration).Assembly.ManifestModule.Name)
                .Replace("$T", "EVTAVAN.ARC.Engine.Configuration.DeviceControls")
                .Replace("$PORT1", port1).Replace("$CLIENT", clientType);
        }

        internal static ARCEngineExecutionContext Context(ARCStationConfiguration config, bool runtime)
        {
            // The plug-in search list is just the folder of the engine assembly, with a trailing
            // separator, so every $A plug-in is resolved from there; each call also gets a fresh
            // Guid.
            string folder = Path.GetDirectoryName(typeof(ARCStationConfiguration).Assembly.Location) + Path.DirectorySeparatorChar;
            return new ARCEngineExecutionContext(Guid.NewGuid(), runtime, new[] { folder }, config);
        }

        internal static ARCStationConfiguration Load(bool runtime, string xml = null)
        {
            ARCStationConfiguration config = new ARCStationConfiguration();
            // A null xml means the unchanged template, port IO1\In1 with DummyClient; the context
            // is built around the same instance that LoadXml fills.
            config.LoadXml(xml ?? StationXml(), Context(config, runtime));
            return config;
        }

        [Fact]
        public void LoadBuildsEveryPluginWithItsFullNameAndBindings()
        {
            ARCDevices devices = Load(false).Devices;

            // A full name joins the names on the path with a backslash, so filter F1 of unit U1 of
            // reader R1 is R1\U1\F1.
            foreach (string name in new[] { "IO1", @"IO1\In1", @"IO1\In2", "R1", @"R1\U1", @"R1\U1\F1", @"R1\U2", "PL1", @"PL1\M1", "C1", @"C1\CF1" })
                Assert.True(devices.Contains(name), name);
            Assert.IsType<Configuration.DeviceControls.DummyReader>(devices.Readers["R1"]);
            // IOBindings is keyed by port full name; U1 starts on In1 and stops on In2, so the one
            // ReaderIOConfiguration is listed under both ports.
            ReaderIOConfiguration binding = Assert.Single(devices.IOBindings[@"IO1\In1"]);
            Assert.Same(binding, Assert.Single(devices.IOBindings[@"IO1\In2"]));
            Assert.Equal(@"R1\U1", binding.ReaderUnitFullName);
            // State2 is the stop port's trigger state, taken from triggerState='Off' on IOStop.
            Assert.Equal(IOPortStateEnum.Off, binding.State2);
            Assert.Equal(UnitIOBindingTypeEnum.None, devices.Readers["R1"].Units["U2"].IOConfig.UnitIOBindingType);
            ClientSubscriptions subscriptions = devices.Clients["C1"].Subscriptions;
            // A null sub-item asks for the item-level subscription; U2 has no subscription of its
            // own and is not reached through U1's.
            Assert.True(subscriptions.Exist("R1", "U1"));
            Assert.False(subscriptions.Exist("R1", "U2"));
            Assert.True(subscriptions.Exist("PL1", null));
        }

        [Fact]
        public void SaveThenLoadGivesTheSameXml()
        {
            // A unique temporary folder keeps runs apart; it is deleted with its contents in the
            // finally block.
            string folder = Path.Combine(Path.GetTempPath(), "arc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // A setting with accented letters is written to the encrypted file as it is.
                ARCStationConfiguration config = Load(false, StationXml().Replace("<AppSettings>", "<AppSettings><Key name='Site'>Quai Sud, entrepôt été</Key>"));
                string file = Path.Combine(folder, "station.dat");
                config.Save(file);

                // Loading again into the same instance starts from an empty device set.
                ARCStationConfiguration reloaded = new ARCStationConfiguration();
                reloaded.Load(file, Context(reloaded, false));
                reloaded.Load(file, Context(reloaded, false));

                // Load adds the file's time stamp to the settings; the rest must be unchanged.
                string withoutStamp = Regex.Replace(reloaded.GetXml(), "<Key name=\"FileLastModified\">[^<]*</Key>", "");
                // The reference is the text of the instance that was saved, so any setting lost or
                // altered by the encrypted file shows up here.
                Assert.Equal(config.GetXml(), withoutStamp);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RenamingTheIODeviceTheReaderAndTheLineKeepsBindingsAndSubscriptions()
        {
            ARCStationConfiguration config = Load(false);

            // Renaming the parent must carry through to everything keyed or named by its full
            // path: ports, units, filters, bindings and subscriptions.
            config.ChangePluginName(config.Devices["IO1"], "IO2");
            config.ChangePluginName(config.Devices["R1"], "R2");
            config.ChangePluginName(config.Devices["PL1"], "PL2");

            // The binding is re-keyed under the new port names, and the same object still serves
            // both the start and the stop port.
            ReaderIOConfiguration binding = Assert.Single(config.Devices.IOBindings[@"IO2\In1"]);
            Assert.Same(binding, Assert.Single(config.Devices.IOBindings[@"IO2\In2"]));
            Assert.False(config.Devices.IOBindings.ContainsKey(@"IO1\In1"));
            Assert.Equal(@"IO2\In1", binding.PortFullName);
            Assert.Equal(@"IO2\In2", binding.PortFullName2);
            Assert.Equal(@"R2\U1", binding.ReaderUnitFullName);
            Assert.True(config.Devices.Contains(@"R2\U1\F1"));
            Assert.True(config.Devices.Clients["C1"].Subscriptions.Exist("R2", "U1"));
            // The edited configuration, as saved, loads again with the item and sub-item
            // subscriptions under the new names only.
            Assert.Contains(@"IOPort=""IO2\In2""", config.GetXml());
            // Reading the XML is no save: the edits still count as changed.
            Assert.True(config.Changed);
            ClientSubscriptions subscriptions = Load(false, config.GetXml()).Devices.Clients["C1"].Subscriptions;
            Assert.True(subscriptions.Exist("R2", null) && subscriptions.Exist("R2", "U1"));
            Assert.True(subscriptions.Exist("PL2", null) && subscriptions.Exist("PL2", "M1"));
            // Contains looks for an item name, so this fails if any subscription still names R1 or
            // PL1.
            Assert.False(subscriptions.Contains("R1") || subscriptions.Contains("PL1"));
        }

        [Fact]
        public void RetypingTheReaderAndTheClientKeepsChildrenAndTriggersThroughARename()
        {
            ARCStationConfiguration config = Load(false);
            // The retype uses the search paths of R1's own context, so the type is looked up where
            // it was first found.
            string[] paths = config.Devices["R1"].Context.PluginsSearchPathList;

            // Passing each plug-in its own info replaces the object with one of the same type; the
            // children U1, F1 and CF1 have to be moved to the new object so that the later rename
            // still reaches them.
            config.ChangePluginType(config.Devices["R1"], config.Devices["R1"].GetPluginInfo(), paths);
            config.ChangePluginType(config.Devices["C1"], config.Devices["C1"].GetPluginInfo(), paths);
            config.ChangePluginName(config.Devices["R1"], "R3");
            config.ChangePluginName(config.Devices["C1"], "C3");

            // After the rename no child may be left under the old prefix, either in the live set
            // or in the reloaded XML.
            foreach (string name in new[] { @"R1\U1", @"R1\U1\F1", @"C1\CF1" })
                Assert.False(config.Devices.Contains(name), name);
            ARCDevices reloaded = Load(false, config.GetXml()).Devices;
            foreach (string name in new[] { @"R3\U1", @"R3\U1\F1", @"C3\CF1" })
                Assert.True(config.Devices.Contains(name) && reloaded.Contains(name), name);
            // The stop binding on In2 must name the renamed unit after a reload as well.
            Assert.Equal(@"R3\U1", Assert.Single(reloaded.IOBindings[@"IO1\In2"]).ReaderUnitFullName);
            Assert.True(reloaded.Clients["C3"].Subscriptions.Exist("R3", "U1"));
        }

        [Theory]
        [InlineData(@"IO1\In1", "NoSuchClient", "Client Configuration : Unable to load assembly {0} or type EVTAVAN.ARC.Engine.Configuration.DeviceControls.NoSuchClient (name='C1')")]
        [InlineData(@"IO1\In9", "DummyClient", @"Configuration reader : port (IO1\In9) does not exist for reader 'R1/U1'")]
        public void AWrongConfigurationFailsWithTheMessageOfItsFault(string port1, string clientType, string message)
        {
            string xml = StationXml(port1, clientType);

            ArcException ex = Assert.Throws<ArcException>(() => Load(false, xml));

            // {0} is filled with the same module name used for $A. The port message names the unit
            // as 'R1/U1', with a slash, although full names use a backslash.
            Assert.Equal(string.Format(message, typeof(ARCStationConfiguration).Assembly.ManifestModule.Name), ex.Message);
        }
    }
}
