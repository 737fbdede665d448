/*
 * Drives devices from the configuration that StationConfigurationTests.Load(true) builds: a
 * production line, a client and an RFID reader. It checks that commands and messages move the
 * counters in each device's DeviceStateList entry, and that outgoing messages are raised through
 * the device events. Asynchronous results are awaited by polling a condition for five seconds or
 * by taking from a BlockingCollection that an event handler fills. Devices that the tests start
 * are stopped in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Xml;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class PluginRuntimeTests
    {
        /// <summary>
        /// Polls every 20 ms for up to five seconds, then asserts the condition once more. A
        /// condition that turns true on the last check still passes, and a real timeout fails with
        /// "timed out".
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (!condition() && DateTime.UtcNow < deadline)
                Thread.Sleep(20);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// TryTake with 5000 ms turns a missing event into an assertion failure instead of a hang.
        /// </summary>
        private static ProductionLineMsgBase NextMessage(BlockingCollection<ProductionLineMsgBase> messages)
        {
            ProductionLineMsgBase msg;
            Assert.True(messages.TryTake(out msg, 5000), "no message");
            return msg;
        }

        [Fact]
        public void AProductionLineRunsAModuleCommandAndDeliversTheModuleMessageThroughItsQueue()
        {
            ARCStationConfiguration config = StationConfigurationTests.Load(true);
            ProductionLineBase line = config.Devices.ProdLines["PL1"];
            ARCDeviceStatePLModule moduleState = (ARCDeviceStatePLModule)config.Devices.DeviceStateList[@"PL1\M1"];
            BlockingCollection<ProductionLineMsgBase> messages = new BlockingCollection<ProductionLineMsgBase>();
            // The handler is attached before StartDevice, so no message raised during start-up is
            // lost.
            line.OnProductionLineMsg += (s, e) => messages.Add(e.Msg);
            line.StartDevice();
            try
            {
                line.AsyncExecuteCommand(new PLModuleCmdStart("PL1", "M1", "p1", "p2", "p3", "p4"));
                // The command runs asynchronously, so the test polls the module's start counter
                // rather than checking it straight after the call.
                WaitFor(() => moduleState.EventQuantityStart.Value == 1);
                Assert.Equal("p1", line.Modules["M1"].Param1);

                line.Modules["M1"].GenerateStateMessage(PLModuleStateEnum.Started);

                PLModuleMsgStateChanged msg = Assert.IsType<PLModuleMsgStateChanged>(NextMessage(messages));
                Assert.Equal("M1", msg.ModuleName);
                Assert.Equal(PLModuleStateEnum.Started, msg.State);
            }
            finally
            {
                line.StopDevice();
            }
        }

        /// <summary>
        /// M9 is not a module of PL1. The line still answers through OnProductionLineMsg with a
        /// response that carries back the client name C1, client id 7 and request id 42, and an XML
        /// body containing ERROR.
        /// </summary>
        [Fact]
        public void AClientRpcForAModuleTheLineLacksIsAnsweredThroughTheQueue()
        {
            ARCStationConfiguration config = StationConfigurationTests.Load(true);
            ProductionLineBase line = config.Devices.ProdLines["PL1"];
            BlockingCollection<ProductionLineMsgBase> messages = new BlockingCollection<ProductionLineMsgBase>();
            line.OnProductionLineMsg += (s, e) => messages.Add(e.Msg);
            line.StartDevice();
            try
            {
                XmlDocument request = new XmlDocument();
                request.LoadXml("<Request/>");
                line.AsyncExecuteCommand(new PLModuleClientRPCRequestCmd(
                    new RPCXmlTCPClientToPLMsg(RPCTypeEnum.Request, "PL1", "M9", request), "C1", 7, 42));

                ProductionLineClientRPCResponseMsg reply = Assert.IsType<ProductionLineClientRPCResponseMsg>(NextMessage(messages));
                Assert.Equal("C1", reply.ClientName);
                Assert.Equal(7u, reply.ClientID);
                Assert.Equal(42, reply.RequestID);
                Assert.Contains("ERROR", reply.RPCMsg.Data.OuterXml);
            }
            finally
            {
                line.StopDevice();
            }
        }

        /// <summary>
        /// Two reads, from units U1 and U2, go to the client. Only the U1 read reaches the queue,
        /// and the filter's in and out counters are both 1, so the U2 read is dropped before the
        /// filter counts it.
        /// </summary>
        [Fact]
        public void AClientQueuesASubscribedTagReadThroughItsFilterAndDropsAnUnsubscribedOne()
        {
            ARCStationConfiguration config = StationConfigurationTests.Load(true);
            ClientBase client = config.Devices.Clients["C1"];
            ARCDeviceStateFilter filterState = (ARCDeviceStateFilter)config.Devices.DeviceStateList[@"C1\CF1"];

            client.ProcessDeviceMessage(new ReaderUnitMsgTagRead("E200", "R1", "U1", "", ""));
            client.ProcessDeviceMessage(new ReaderUnitMsgTagRead("E201", "R1", "U2", "", ""));

            ReaderUnitMsgTagRead queued = Assert.IsType<ReaderUnitMsgTagRead>(client.Queue.Dequeue());
            Assert.Equal("E200", queued.TagID);
            Assert.Equal(0, client.Queue.Count);
            Assert.Equal(1, filterState.EventQuantityDataIn.Value);
            Assert.Equal(1, filterState.EventQuantityDataOut.Value);
        }

        /// <summary>
        /// The reader is not started here, yet both unit commands are executed and counted on the
        /// U1 state.
        /// </summary>
        [Fact]
        public void AReaderUnitCommandReachesTheDriverAndIsCountedOnItsUnit()
        {
            ARCStationConfiguration config = StationConfigurationTests.Load(true);
            RFIDReaderBase reader = config.Devices.Readers["R1"];
            ARCDeviceStateReaderUnit unitState = (ARCDeviceStateReaderUnit)config.Devices.DeviceStateList[@"R1\U1"];

            // Both commands are queued at once. The poll waits for both counters, and a KO sum of
            // 0 shows neither command failed.
            reader.AsyncExecuteCommand(new ReaderUnitCmdStartRead(ReaderUnitStartType.Start, "R1", "U1", "", ""));
            reader.AsyncExecuteCommand(new ReaderUnitCmdStopRead("R1", "U1", "", ""));

            WaitFor(() => unitState.EventQuantityStartRead.Value == 1 && unitState.EventQuantityStopRead.Value == 1);
            Assert.Equal(0, unitState.EventQuantityStartReadKO.Value + unitState.EventQuantityStopReadKO.Value);
        }

        [Fact]
        public void AStartedReaderIsOnAndPassesAUnitTagReadThroughItsFilterAndIsCountedAsData()
        {
            ARCStationConfiguration config = StationConfigurationTests.Load(true);
            RFIDReaderBase reader = config.Devices.Readers["R1"];
            ARCDeviceStateReaderUnit unitState = (ARCDeviceStateReaderUnit)config.Devices.DeviceStateList[@"R1\U1"];
            BlockingCollection<RFIDReaderMsgBase> messages = new BlockingCollection<RFIDReaderMsgBase>();
            reader.OnRFIDReaderMsg += (s, e) => messages.Add(e.Msg);
            reader.StartDevice();
            try
            {
                Assert.Equal(DeviceStateEnum.On, reader.DeviceState);
                reader.Units["U1"].FireReaderUnitMsg(new ReaderUnitMsgTagRead("E200", "R1", "U1", "", ""));

                RFIDReaderMsgBase msg;
                Assert.True(messages.TryTake(out msg, 5000), "no message");
                Assert.Equal("E200", Assert.IsType<ReaderUnitMsgTagRead>(msg).TagID);
                Assert.Equal(1, unitState.EventQuantityData.Value);
                // Stopped inside try to check the Off state; the finally also stops it, so the
                // stop runs even when an earlier assertion fails, and twice on success.
                reader.StopDevice();
                Assert.Equal(DeviceStateEnum.Off, reader.DeviceState);
            }
            finally
            {
                reader.StopDevice();
            }
        }
    }
}
