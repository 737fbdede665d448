/*
 * Runs the Camera2D and Cognex_IS5605 drivers against a fake camera that the test plays over
 * loopback TCP. Each test starts a listener on a port the system picks, hands that port to the
 * driver as a string, starts the device and accepts its connection. It then feeds frames or images
 * and waits on events that the driver's handlers signal. The helpers bound every accept and every
 * read by five seconds, so a silent driver fails the test instead of hanging it. Every test stops
 * the device and its listeners in a finally block, even when an assertion throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// The camera drivers against a camera played by the test on 127.0.0.1. Camera2D also opens a
    /// second link on a port it fixes itself (23 for Cognex telnet, 51237 for the M400 images).
    /// Outside the image case nothing listens there, and a refused second link stops the data
    /// worker. So the handler holds the "connected" notice, raised on the data worker, until the
    /// codes are in.
    /// </summary>
    public class CameraTests
    {
        [Fact]
        public void M400SendsItsStartSequenceRaisesEveryCodeOfEveryFrameAndStops()
        {
            // The handler adds to this list on the driver's thread while the test reads it, so
            // additions are locked.
            List<string> reads = new List<string>();
            // One count per expected code: CODE1 and CODE2 from the first frame, CODE3 from the
            // second.
            CountdownEvent threeReads = new CountdownEvent(3);
            ManualResetEventSlim stopped = new ManualResetEventSlim();
            bool connectedWhenAnnounced = false;
            // Refused links are counted with Interlocked, because the handler may be raised from
            // more than one thread; firstRefusal keeps MaxValue until the first refusal sets it.
            int refusals = 0;
            DateTime firstRefusal = DateTime.MaxValue;
            TcpListener listener = StartListener();
            Camera2D cam = new Camera2D("127.0.0.1", PortOf(listener), false, true, Camera2D.TypeCam.Datalogic_M400);
            // The "Connecetd" branch records Connected at the moment of the notice, then blocks
            // the raising thread for up to 5 s; if the three codes never come it gives up, and the
            // later assertions fail instead.
            cam.OnM400Read += (s, type, data) =>
            {
                if (type == Camera2D.CameraMsgTypeEnum.Read) { lock (reads) reads.Add(data); threeReads.Signal(); }
                else if (type == Camera2D.CameraMsgTypeEnum.DeviceStopped) stopped.Set();
                else if (data.Contains("Connecetd")) { connectedWhenAnnounced = cam.Connected; threeReads.Wait(5000); }
                else if (data.Contains("Erreur Connexion") && Interlocked.Increment(ref refusals) == 1) firstRefusal = DateTime.Now;
            };
            try
            {
                // StartDevice makes the driver connect to the listener; Accept below waits up to 5
                // s for that connection.
                cam.StartDevice();
                using (TcpClient peer = Accept(listener))
                {
                    NetworkStream stream = peer.GetStream();
                    // The driver's first write must be exactly these three bytes; ReadAscii
                    // returns fewer only if the link closes first.
                    Assert.Equal("121", ReadAscii(stream, 3));
                    // Two frames in one write: each frame is STX, codes joined by ';', CR LF.
                    Send(stream, "\x02" + "CODE1;CODE2\r\n\x02" + "CODE3\r\n");
                    // The three codes arrive in one TCP write, so the driver must split both
                    // frames and every code inside them.
                    Assert.True(threeReads.Wait(5000));
                    // Shows that Connected was already true when the connect notice was raised,
                    // not set afterwards.
                    Assert.True(connectedWhenAnnounced);

                    // After the stop, the test reads the stream until the driver closes it. Two
                    // frames give "2121", then the closing "2" follows. Prefixing "121" on both
                    // sides makes a failure show the whole byte sequence.
                    cam.StopDevice();
                    // "21" after each frame, then "2" when the link closes.
                    Assert.Equal("121" + "2121" + "2", "121" + ReadAsciiToEnd(stream));
                    // Codes keep the order they had in the frames.
                    Assert.Equal(new[] { "CODE1", "CODE2", "CODE3" }, reads);
                    // The DeviceStopped message and a false Connected confirm the worker ended.
                    Assert.True(stopped.Wait(5000));
                    Assert.False(cam.Connected);
                    // A refused image link (port 51237) retries 5 s later unless it was stopped.
                    if (refusals > 0)
                        Thread.Sleep(Math.Max(0, 7000 - (int)(DateTime.Now - firstRefusal).TotalMilliseconds));
                    // The sleep above lasts until 7 s after the first refusal, which is 2 s past
                    // the 5 s retry. Any retry that survived StopDevice would have been refused
                    // again by now. For example, a refusal 3 s before the sleep gives a 4 s sleep.
                    Assert.True(refusals <= 1, refusals + " refused image links");
                }
            }
            finally
            {
                // Runs even when an assertion throws, so the driver's worker and link do not
                // outlive the test.
                cam.StopDevice();
                listener.Stop();
            }
        }

        [Fact]
        public void M400HandsOnEachImageOfItsImagePortWithBothJpegMarkers()
        {
            List<byte[]> images = new List<byte[]>();
            // AutoResetEvent clears itself on each successful wait, so each image needs its own
            // Set.
            AutoResetEvent imageIn = new AutoResetEvent(false);
            TcpListener listener = StartListener();
            // The image port is fixed in the driver; the camera's address is this machine.
            TcpListener imageListener = new TcpListener(IPAddress.Loopback, 51237);
            imageListener.Start();
            Camera2D cam = new Camera2D("127.0.0.1", PortOf(listener), false, true, Camera2D.TypeCam.Datalogic_M400);
            cam.OnM400Read += (s, type, data) => { };
            // The image comes as a Stream; it is cast to MemoryStream and its bytes are copied out
            // with ToArray for comparison.
            cam.OnCameraImageReceivedByte += (s, data, image) => { lock (images) images.Add(((MemoryStream)image).ToArray()); imageIn.Set(); };
            try
            {
                cam.StartDevice();
                using (TcpClient peer = Accept(listener))
                using (TcpClient imagePeer = Accept(imageListener))
                {
                    NetworkStream stream = imagePeer.GetStream();
                    // The first write puts a stray 0 byte before the FF D8 start marker; the
                    // expected image starts at the marker.
                    stream.Write(new byte[] { 0, 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 }, 0, 7);
                    Assert.True(imageIn.WaitOne(5000));
                    // The second image is sent only after the first was raised, so each write
                    // holds exactly one image.
                    stream.Write(new byte[] { 0xFF, 0xD8, 3, 0xFF, 0xD9 }, 0, 5);
                    Assert.True(imageIn.WaitOne(5000));

                    // The leading 0 is dropped, and both the FF D8 and FF D9 markers are kept in
                    // each image.
                    Assert.Equal(new[] { new byte[] { 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 }, new byte[] { 0xFF, 0xD8, 3, 0xFF, 0xD9 } }, images);
                }
            }
            finally
            {
                // The device is stopped before the listeners, so the driver is no longer using
                // either link when they close.
                cam.StopDevice();
                imageListener.Stop();
                listener.Stop();
            }
        }

        [Fact]
        public void CognexContinuousRaisesEachLineOfItsDataPortAndDropsRepeats()
        {
            List<string> reads = new List<string>();
            // Three lines are sent but only two reads are expected, because the second ABC repeats
            // the first.
            CountdownEvent twoReads = new CountdownEvent(2);
            ManualResetEventSlim stopped = new ManualResetEventSlim();
            bool connectedWhenAnnounced = false;
            TcpListener listener = StartListener();
            Camera2D cam = new Camera2D("127.0.0.1", PortOf(listener), true, false, Camera2D.TypeCam.Cognex_IS5605);
            cam.OnM400Read += (s, type, data) =>
            {
                if (type == Camera2D.CameraMsgTypeEnum.Read) { lock (reads) reads.Add(data); twoReads.Signal(); }
                else if (type == Camera2D.CameraMsgTypeEnum.DeviceStopped) stopped.Set();
                else if (data.Contains("Connecetd")) { connectedWhenAnnounced = cam.Connected; twoReads.Wait(5000); }
            };
            try
            {
                cam.StartDevice();
                using (TcpClient peer = Accept(listener))
                {
                    NetworkStream stream = peer.GetStream();
                    // Three CR LF terminated lines in one write; the repeated ABC must not be
                    // raised again.
                    Send(stream, "ABC\r\nABC\r\nXYZ\r\n");
                    Assert.True(twoReads.Wait(5000));
                    Assert.True(connectedWhenAnnounced);

                    cam.StopDevice();
                    // Nothing reaches the camera in this mode before the close, unlike the M400
                    // start sequence.
                    Assert.Equal("", ReadAsciiToEnd(stream));
                    // The repeat is dropped, but XYZ after it is still raised.
                    Assert.Equal(new[] { "ABC", "XYZ" }, reads);
                    Assert.True(stopped.Wait(5000));
                    Assert.False(cam.Connected);
                }
            }
            finally
            {
                cam.StopDevice();
                listener.Stop();
            }
        }

        [Fact]
        public void CognexIS5605RaisesTheLinesItsDeviceSendsEvenWhenSplitAcrossPackets()
        {
            List<string> reads = new List<string>();
            CountdownEvent twoReads = new CountdownEvent(2);
            TcpListener listener = StartListener();
            Cognex_IS5605 cam = new Cognex_IS5605("127.0.0.1", PortOf(listener), true, true);
            cam.OnM400Read += (s, type, data) =>
            {
                if (type == Cognex_IS5605.M400MsgTypeEnum.Read) { lock (reads) reads.Add(data); twoReads.Signal(); }
            };
            try
            {
                cam.StartDevice();
                using (TcpClient peer = Accept(listener))
                {
                    NetworkStream stream = peer.GetStream();
                    // The first packet holds one whole line plus "SER" without its end; the 200 ms
                    // pause makes "001" likely to arrive in a separate read. The driver must keep
                    // "SER" and join it with the rest.
                    Send(stream, "0103400930000120\r\nSER");
                    Thread.Sleep(200);
                    Send(stream, "001\r\n");
                    Assert.True(twoReads.Wait(5000));
                    Assert.Equal(new[] { "0103400930000120", "SER001" }, reads);
                    // Connected stays true while the camera's link is still open.
                    Assert.True(cam.Connected);

                    cam.StopDevice();
                    Assert.Equal("", ReadAsciiToEnd(stream));
                    Assert.False(cam.Connected);
                }
            }
            finally
            {
                cam.StopDevice();
                // Dispose follows StopDevice here.
                cam.Dispose();
                listener.Stop();
            }
        }

        private static TcpListener StartListener()
        {
            // Port 0 lets the system pick a free port, so parallel tests never share one.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        private static string PortOf(TcpListener listener)
        {
            // The driver constructors take the port as a string.
            return ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        }

        private static TcpClient Accept(TcpListener listener)
        {
            // An accept started with BeginAcceptTcpClient can be waited on with a timeout, which a
            // plain AcceptTcpClient does not offer.
            IAsyncResult ar = listener.BeginAcceptTcpClient(null, null);
            Assert.True(ar.AsyncWaitHandle.WaitOne(5000), "the camera did not connect");
            TcpClient client = listener.EndAcceptTcpClient(ar);
            // With a receive timeout, a read on a silent link throws after 5 s instead of blocking
            // forever.
            client.ReceiveTimeout = 5000;
            return client;
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ReadAscii(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            // Read may return fewer bytes than asked, so the loop repeats until count bytes are
            // in.
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                // Zero means the driver closed the link; the shorter string then fails the
                // caller's comparison.
                if (n == 0)
                    break;
                read += n;
            }
            return Encoding.ASCII.GetString(buffer, 0, read);
        }

        /// <summary>Reads until the driver closes the link (the receive timeout bounds it).</summary>
        private static string ReadAsciiToEnd(NetworkStream stream)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[256];
            int n;
            // Read returns 0 once the driver closes its side, which ends the loop.
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                all.Write(buffer, 0, n);
            return Encoding.ASCII.GetString(all.ToArray());
        }
    }
}
