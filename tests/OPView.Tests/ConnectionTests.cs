/*
 * Checks IpHlp against sockets the test process opens itself, and TcpUdpConnectionComparer against
 * rows built by hand. Since IpHlp keeps its flags and result list in static fields, every table
 * read goes through one helper that sets all three flags, empties the list and keeps only rows on
 * the test's own port.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IpHlpApi;
using Xunit;

namespace OPView.Tests
{
    public class ConnectionTests
    {
        private static IpHlp.TcpUdpConnection[] Read(IpHlp.Protocol proto, int iPort, bool bHideUnconnected = false, bool bHideSystem = false, bool bResolve = false)
        {
            IpHlp.HideUnconnectedEndpoints = bHideUnconnected;
            IpHlp.HideSystemProcesses = bHideSystem;
            IpHlp.ResolveIP = bResolve;
            // Both Get methods append to the shared list, so without this Clear a second read
            // would also return the rows of the first.
            IpHlp.TcpUdpConnectionList.Clear();
            if (proto == IpHlp.Protocol.TCP) IpHlp.GetTcpConnections(); else IpHlp.GetUdpConnections();
            return IpHlp.TcpUdpConnectionList.Where(c => c.LocalEndPoint.Port == iPort).ToArray();
        }

        [Fact]
        public void GetTcpConnections_FindsOwnListener_DroppedWhenHidingUnconnected()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            // Set before the read, since AddConnection copies the state text into each row as it
            // is added; state 2 maps to Listen.
            IpHlp.StateStrings.Listen = "Abhören";

            IpHlp.TcpUdpConnection con = Assert.Single(Read(IpHlp.Protocol.TCP, iPort));
            Assert.Equal(2, con.State);
            Assert.Equal("Abhören", con.StateString);
            Assert.Equal(IPAddress.Loopback, con.LocalEndPoint.Address);
            Assert.Equal(IPAddress.Any, con.RemoteEndPoint.Address);
            Assert.Equal(Process.GetCurrentProcess().Id, con.PID);
            Assert.Equal(Process.GetCurrentProcess().ProcessName, con.ProcName);
            Assert.Equal("", con.LocalHostName);
            Assert.Equal("", con.RemoteHostName);
            Assert.Empty(Read(IpHlp.Protocol.TCP, iPort, bHideUnconnected: true));
            listener.Stop();
        }

        [Fact]
        public void GetTcpConnections_ConnectionStates_OwnerlessTimeWaitHiddenWithSystemProcesses()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, iPort);
            TcpClient server = listener.AcceptTcpClient();
            int iClientPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;

            // The client row has the listener as peer, so it survives bHideUnconnected; reading by
            // the client's port leaves out the server side, whose local port is iPort.
            IpHlp.TcpUdpConnection con = Assert.Single(Read(IpHlp.Protocol.TCP, iClientPort, bHideUnconnected: true));
            Assert.Equal(5, con.State);
            Assert.Equal(iPort, con.RemoteEndPoint.Port);

            // The side that closes first waits in TIME_WAIT, owned by no process any more.
            server.Close();
            client.Close();
            listener.Stop();
            System.Threading.Thread.Sleep(200);
            // The server closed first, so its end, with local port iPort, is left in TIME_WAIT
            // (state 11), hence the filter by iPort.
            IpHlp.TcpUdpConnection[] aAll = Read(IpHlp.Protocol.TCP, iPort);
            Assert.Contains(aAll, c => c.State == 11 && c.PID == 0);
            // AddConnection drops rows of PID 0 and 4 when HideSystemProcesses is set.
            Assert.DoesNotContain(Read(IpHlp.Protocol.TCP, iPort, bHideSystem: true), c => c.PID == 0);
        }

        [Fact]
        public void GetUdpConnections_FindsBoundSocket_NoneWhenHidingUnconnected()
        {
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int iPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;

            IpHlp.TcpUdpConnection con = Assert.Single(Read(IpHlp.Protocol.UDP, iPort));
            Assert.Equal(IpHlp.Protocol.UDP, con.Protocol);
            Assert.Equal(Process.GetCurrentProcess().Id, con.PID);
            // GetUdpConnections returns before reading any table when hiding unconnected
            // endpoints, since UDP rows never have a remote end.
            Assert.Empty(Read(IpHlp.Protocol.UDP, iPort, bHideUnconnected: true));
            udp.Close();
        }

        [Fact]
        public void ResolveIP_NamesLocalAddressAndUnspecifiedRemote()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            IpHlp.HostNameAllString = "Alle";

            IpHlp.TcpUdpConnection con = Assert.Single(Read(IpHlp.Protocol.TCP, iPort, bResolve: true));
            Assert.Equal(Dns.GetHostEntry(IPAddress.Loopback).HostName, con.LocalHostName);
            Assert.Equal("Alle", con.RemoteHostName);
            // An address without a reverse name makes Dns.GetHostEntry throw, and GetHostName
            // returns the address text unchanged.
            Assert.Equal("192.0.2.1", IpHlpApi32Wrapper.GetHostName("192.0.2.1"));
            listener.Stop();
        }

        private static IpHlp.TcpUdpConnection Con(string sLocalIP, int iPort, int iPID)
        {
            IpHlp.TcpUdpConnection con = new IpHlp.TcpUdpConnection();
            con.LocalEndPoint = new IPEndPoint(IPAddress.Parse(sLocalIP), iPort);
            con.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            con.PID = iPID;
            return con;
        }

        [Fact]
        public void Comparer_NumericIPOrder_Descending_TieFallsToNextField()
        {
            IpHlp.TcpUdpConnection a = Con("10.0.0.9", 80, 1), b = Con("10.0.0.10", 80, 1), c = Con("10.0.0.10", 80, 2);
            TcpUdpConnectionComparer.SortFields[] aFields = { TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.PID };

            var list = new System.Collections.Generic.List<IpHlp.TcpUdpConnection> { c, b, a };
            list.Sort(new TcpUdpConnectionComparer(aFields, true));
            Assert.Equal(new[] { 1, 1, 2 }, list.Select(x => x.PID));
            Assert.Equal("10.0.0.9", list[0].LocalEndPoint.Address.ToString());

            list.Sort(new TcpUdpConnectionComparer(aFields, false));
            Assert.Equal(new[] { c, b, a }, list);
            // Rows equal in every listed field compare as 0.
            Assert.Equal(0, new TcpUdpConnectionComparer(aFields, true).Compare(b, Con("10.0.0.10", 80, 1)));
        }
    }
}
