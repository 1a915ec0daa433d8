using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>Loopback ports free when asked, for the controller stand-in and the service a test starts.</summary>
    internal static class FreePorts
    {
        public static int Tcp()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static int Udp()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }
    }
}
