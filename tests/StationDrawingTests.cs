/*
 * Runs an ARCStation against a loopback NetworkServer that plays its watchdog, then checks what
 * the station draws. Answer sends back a configuration, a station state and a device list, each
 * matching the request type it receives. The test waits for the devices-state event before drawing
 * anything, because the rows are only worth checking once that state has arrived. It draws one
 * station row and two device rows onto bitmaps. Has and the one-colour resource bitmaps from
 * Resources then tell which icons appear in each row. After StopARCStation, DrawMonitor1 is
 * expected to return 0.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EVTAVAN.ARC.Engine.Admin;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// The admin console's station rows: an ARCStation monitors a station whose watchdog is played
    /// by the test (the library's NetworkServer on 127.0.0.1), and its rows are drawn on a Bitmap.
    /// Each resource bitmap is one plain colour that black text on white never gives (no grey), so
    /// the row tells which were drawn.
    /// </summary>
    public class StationDrawingTests
    {
        /// <summary>
        /// Sent twice: as the ID key of the configuration answer and as the ConfigurationID of the
        /// devices message, so both answers name the same configuration.
        /// </summary>
        private const string ConfigId = "6b1f8a52-3d8e-4c1b-9d55-0a6f3e2b7c10";

        [Fact]
        public void DrawMonitor1And2DrawTheStationStateAndDeviceStatesSentByTheWatchdog()
        {
            int port = Loopback.FreePort();
            NetworkServer watchdog = new NetworkServer(port, true);
            // The handler is attached before Start, so Answer is in place for the station's first
            // request; each reply goes back to the sending client's id.
            watchdog.OnNetworkObjectReceived += (s, e) => Answer(watchdog, e);
            watchdog.Start();
            ARCStation.ARCStationRes res = Resources();
            ManualResetEventSlim devicesArrived = new ManualResetEventSlim();
            // The same port is given twice, so every connection the station opens goes to this one
            // server.
            ARCStation station = new ARCStation("ST1", true, "127.0.0.1", port, port, "Station 1", res, 200, new string[0],
                new User("admin", "", UserRoleEnum.Administrators));
            try
            {
                station.AddOnStationDevicesStateModifiedEventHandler((s, e) => devicesArrived.Set());
                // Waits up to 10 s; on timeout the station's left monitor text is added to the
                // failure message.
                Assert.True(devicesArrived.Wait(10000), "no devices state; station: " + station.GetLeftTextMonitor1());

                // Each row is 1600 px wide and as tall as the matching ARCStation item height;
                // both device rows use the Monitor2 height.
                using (Bitmap row1 = new Bitmap(1600, ARCStation.ARCStationMonitor1ItemHeight))
                using (Bitmap row2 = new Bitmap(1600, ARCStation.ARCStationMonitor2ItemHeight))
                using (Bitmap row3 = new Bitmap(1600, ARCStation.ARCStationMonitor2ItemHeight))
                using (Font font = new Font(FontFamily.GenericSansSerif, 8))
                {
                    int width1, width2, width3;
                    // Passed by ref through both DrawMonitor2 calls; the test expects it to be
                    // true after them.
                    bool titleMoved = false;
                    using (Graphics g = Graphics.FromImage(row1))
                        width1 = station.DrawMonitor1(g, new Rectangle(0, 0, 1600, row1.Height), Color.White, font, Color.Black);
                    // Reader1\Unit1 is the one key Answer puts in the device list, so this row
                    // finds the connected unit.
                    using (Graphics g = Graphics.FromImage(row2))
                        width2 = station.DrawMonitor2(g, new Rectangle(0, 0, 1600, row2.Height), 0, Color.White, "Unit 1", @"Reader1\Unit1",
                            false, font, true, font, true, true, ref titleMoved);
                    // IO9 is not in the device list Answer sends, so this row has no reported
                    // state to draw.
                    using (Graphics g = Graphics.FromImage(row3))
                        width3 = station.DrawMonitor2(g, new Rectangle(0, 0, 1600, row3.Height), 0, Color.White, "IO 9", @"IO9",
                            false, font, true, font, false, false, ref titleMoved);

                    // Station row: red big flag (an I/O is missing), green small flags for readers
                    // and clients, a red one for the I/Os.
                    Assert.Equal(res.BmpFlagRed32.GetPixel(0, 0), row1.GetPixel(5, 20));
                    // Has only tells whether a colour appears somewhere in the row; it does not
                    // check the number or order of flags.
                    Assert.True(Has(row1, res.BmpFlagGreen16) && Has(row1, res.BmpFlagRed16));
                    // Unit row: checkbox, connected, no critical error.
                    Assert.True(Has(row2, res.BmpCheckBoxChecked) && Has(row2, res.BmpConnected) && Has(row2, res.BmpFlagGreen16));
                    Assert.False(Has(row2, res.BmpNoInfo) || Has(row2, res.BmpDisconnected));
                    // A device the station did not report.
                    Assert.True(Has(row3, res.BmpNoInfo));
                    Assert.False(Has(row3, res.BmpConnected) || Has(row3, res.BmpCheckBoxChecked));
                    Assert.True(titleMoved);
                    // The station row must be wider than 200 px, and the reported unit row wider
                    // than the I/O row, which must itself exceed 50 px; all three widths go into
                    // the failure message.
                    Assert.True(width1 > 200 && width2 > width3 && width3 > 50, width1 + " " + width2 + " " + width3);
                }

                station.StopARCStation();
                using (Bitmap closed = new Bitmap(100, 40))
                using (Graphics g = Graphics.FromImage(closed))
                using (Font font = new Font(FontFamily.GenericSansSerif, 8))
                    Assert.Equal(0, station.DrawMonitor1(g, new Rectangle(0, 0, 100, 40), Color.White, font, Color.Black));
            }
            finally
            {
                // The finally runs even after a failed assertion, so the station and the server
                // are stopped and disposed either way; StopARCStation is called here a second time
                // after the one in the try.
                station.StopARCStation();
                station.Dispose();
                watchdog.Stop();
                watchdog.Dispose();
            }
        }

        /// <summary>The watchdog's answers to the admin console's requests.</summary>
        private static void Answer(NetworkServer watchdog, NetworkObjectReceivedEventArgs e)
        {
            // Chooses the reply by the runtime type of the received object; any other request type
            // gets no reply.
            if (e.Obj is ConfigCmdGetConfiguration)
                watchdog.SendObject(e.ClientId, new ARCStationConfigurationMsg(
                    "<Config xmlns=\"http://EVTAVAN.ARC.Engine.Config\"><AppSettings><Key name=\"ID\">" + ConfigId
                    + "</Key><Key name=\"MonitoringPort\">9000</Key></AppSettings></Config>"));
            else if (e.Obj is MonitoringCmdAskArcStationState)
            {
                ARCStationStateMsg state = new ARCStationStateMsg();
                state.Watchdog.EngineConnectionStatus.Value = Status.RepliedOK;
                state.Watchdog.EngineProcessStatus.Value = Status.RepliedOK;
                state.Watchdog.UpdaterConnectionStatus.Value = Status.RepliedOK;
                state.Watchdog.UpdaterProcessStatus.Value = Status.RepliedOK;
                // One reader declared and connected, two I/Os declared but only one connected: the
                // mix behind the row's green small flags and its red big and small flags.
                state.Engine.ReadersQuantityDeclared = 1;
                state.Engine.ReadersQuantityConnected.Value = 1;
                state.Engine.IOsQuantityDeclared = 2;
                state.Engine.IOsQuantityConnected.Value = 1;
                watchdog.SendObject(e.ClientId, state);
            }
            else if (e.Obj is MonitoringCmdAskArcDevicesState)
            {
                // The whole device list: one connected reader unit with an event quantity of 12.
                ARCDeviceStateReaderUnit unit = new ARCDeviceStateReaderUnit();
                unit.Connected = true;
                unit.EventQuantityData.Value = 12;
                ARCDevicesStateMsg devices = new ARCDevicesStateMsg();
                devices.ConfigurationID = ConfigId;
                devices.DeviceStateList = new ARCDeviceStateCollection();
                devices.DeviceStateList.Add(@"Reader1\Unit1", unit);
                watchdog.SendObject(e.ClientId, devices);
            }
        }

        private static ARCStation.ARCStationRes Resources()
        {
            // Nine bitmaps, each in its own colour, none black, white or grey, so a colour found
            // in a row names exactly one resource; the 32 px and 16 px flags use different shades,
            // so Has can tell the sizes apart.
            return new ARCStation.ARCStationRes
            {
                BmpNoInfo = Plain(16, Color.Teal),
                BmpConnected = Plain(16, Color.Blue),
                BmpDisconnected = Plain(16, Color.Orange),
                BmpFlagRed32 = Plain(32, Color.DarkRed),
                BmpFlagRed16 = Plain(16, Color.Red),
                BmpFlagGreen32 = Plain(32, Color.DarkGreen),
                BmpFlagGreen16 = Plain(16, Color.Lime),
                BmpCheckBoxChecked = Plain(16, Color.Magenta),
                BmpCheckBoxUnchecked = Plain(16, Color.Cyan),
            };
        }

        /// <summary>
        /// Returns a size-by-size bitmap filled with one colour; the caller owns it and must
        /// dispose it.
        /// </summary>
        private static Bitmap Plain(int size, Color color)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        /// <summary>
        /// Takes the image's colour from its top-left pixel and scans only the horizontal line at
        /// half the row's height, checking each of its pixels (1600 for these rows). An icon that
        /// misses that line is not found. Both sides come from GetPixel, so they compare as plain
        /// ARGB values; a named colour such as Color.Red would not equal a pixel of the same value,
        /// because Color equality also compares the name.
        /// </summary>
        private static bool Has(Bitmap row, Bitmap image)
        {
            Color color = image.GetPixel(0, 0);
            for (int x = 0; x < row.Width; x++)
                if (row.GetPixel(x, row.Height / 2) == color)
                    return true;
            return false;
        }

    }
}
