using System.Net;
using System.Net.Sockets;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>Test peers live on 127.0.0.1 only.</summary>
    internal static class Loopback
    {
        /// <summary>A port nothing listens on at the moment of the call.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
