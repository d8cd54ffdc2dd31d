using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;

namespace IpHlpApi
{
    /// <summary>
    /// Reads the machine's IPv4 TCP and UDP endpoints into TcpUdpConnectionList. The flags and
    /// StateStrings must be set before the Get calls, because these read them while they fill the
    /// list.
    /// </summary>
    public class IpHlp
    {
        public enum Protocol { TCP, UDP }

        public struct TcpUdpConnection
        {
            public Protocol Protocol;
            /// <summary>
            /// MIB_TCP_STATE: 1 closed, 2 listen, 3 SYN sent, 4 SYN received, 5 established,
            /// 6 FIN wait 1, 7 FIN wait 2, 8 close wait, 9 closing, 10 last ACK, 11 time wait,
            /// 12 delete TCB. 0 for UDP.
            /// </summary>
            public int State;
            public string StateString;
            public IPEndPoint LocalEndPoint;
            public IPEndPoint RemoteEndPoint;
            public string LocalHostName;
            public string RemoteHostName;
            public int PID;
            public string ProcName;
        }

        /// <summary>
        /// Texts for the TCP states, copied into StateString when the list is read.
        /// </summary>
        public struct StateStrings
        {
            public static string Closed = "Closed";
            public static string Listen = "Listen";
            public static string SynSent = "SynSent";
            public static string SynRcvd = "SynRcvd";
            public static string Estab = "Estab";
            public static string FinWait1 = "FinWait1";
            public static string FinWait2 = "FinWait2";
            public static string CloseWait = "CloseWait";
            public static string Closing = "Closing";
            public static string LastAck = "LastAck";
            public static string TimeWait = "TimeWait";
            public static string DeleteTcb = "DeleteTcb";
        }

        public static string HostNameAllString = "All";
        public static bool ResolveIP;
        public static bool HideSystemProcesses;
        public static bool HideUnconnectedEndpoints;
        public static List<TcpUdpConnection> TcpUdpConnectionList = new List<TcpUdpConnection>();

        public static void GetTcpConnections()
        {
            // Row of MIB_TCPTABLE_OWNER_PID: state, local address, local port, remote address,
            // remote port, owning PID.
            byte[] aTable = IpHlpApi32Wrapper.GetTable(IpHlp.Protocol.TCP);
            int iCount = BitConverter.ToInt32(aTable, 0);
            for (int i = 0; i < iCount; i++) {
                int iPos = 4 + i * 24;
                TcpUdpConnection tucon = new TcpUdpConnection();
                tucon.Protocol = Protocol.TCP;
                tucon.State = BitConverter.ToInt32(aTable, iPos);
                tucon.LocalEndPoint = ToEndPoint(aTable, iPos + 4);
                tucon.RemoteEndPoint = ToEndPoint(aTable, iPos + 12);
                tucon.PID = BitConverter.ToInt32(aTable, iPos + 20);
                if (HideUnconnectedEndpoints && tucon.RemoteEndPoint.Address.Equals(IPAddress.Any)) continue;
                AddConnection(tucon);
            }
        }

        public static void GetUdpConnections()
        {
            // UDP endpoints have no remote end, so they all count as unconnected.
            if (HideUnconnectedEndpoints) return;

            // Row of MIB_UDPTABLE_OWNER_PID: local address, local port, owning PID.
            byte[] aTable = IpHlpApi32Wrapper.GetTable(IpHlp.Protocol.UDP);
            int iCount = BitConverter.ToInt32(aTable, 0);
            for (int i = 0; i < iCount; i++) {
                int iPos = 4 + i * 12;
                TcpUdpConnection tucon = new TcpUdpConnection();
                tucon.Protocol = Protocol.UDP;
                tucon.LocalEndPoint = ToEndPoint(aTable, iPos);
                tucon.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                tucon.PID = BitConverter.ToInt32(aTable, iPos + 8);
                AddConnection(tucon);
            }
        }

        /// <summary>
        /// The address is in network byte order, the port in network byte order in the low 16
        /// bits of the following DWORD.
        /// </summary>
        private static IPEndPoint ToEndPoint(byte[] aTable, int iPos)
        {
            return new IPEndPoint(new IPAddress(BitConverter.ToUInt32(aTable, iPos)), (aTable[iPos + 4] << 8) | aTable[iPos + 5]);
        }

        private static void AddConnection(TcpUdpConnection tucon)
        {
            // PID 0 is the System Idle process and PID 4 the System process.
            if (HideSystemProcesses && (tucon.PID == 0 || tucon.PID == 4)) return;

            tucon.StateString = GetStateString(tucon.State);
            tucon.LocalHostName = "";
            tucon.RemoteHostName = "";
            if (ResolveIP) {
                tucon.LocalHostName = IpHlpApi32Wrapper.GetHostName(tucon.LocalEndPoint.Address.ToString());
                if (tucon.Protocol == Protocol.TCP) {
                    if (tucon.RemoteEndPoint.Address.Equals(IPAddress.Any))
                        tucon.RemoteHostName = HostNameAllString;
                    else
                        tucon.RemoteHostName = IpHlpApi32Wrapper.GetHostName(tucon.RemoteEndPoint.Address.ToString());
                }
            }
            try {
                using (Process proc = Process.GetProcessById(tucon.PID))
                    tucon.ProcName = proc.ProcessName;
            } catch {
                tucon.ProcName = "";
            }
            TcpUdpConnectionList.Add(tucon);
        }

        private static string GetStateString(int iState)
        {
            switch (iState) {
                case 1: return StateStrings.Closed;
                case 2: return StateStrings.Listen;
                case 3: return StateStrings.SynSent;
                case 4: return StateStrings.SynRcvd;
                case 5: return StateStrings.Estab;
                case 6: return StateStrings.FinWait1;
                case 7: return StateStrings.FinWait2;
                case 8: return StateStrings.CloseWait;
                case 9: return StateStrings.Closing;
                case 10: return StateStrings.LastAck;
                case 11: return StateStrings.TimeWait;
                case 12: return StateStrings.DeleteTcb;
                default: return "";
            }
        }
    }

    public class IpHlpApi32Wrapper
    {
        public const int AF_INET = 2;
        public const int NO_ERROR = 0;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
        public const int TCP_TABLE_OWNER_PID_ALL = 5;
        public const int UDP_TABLE_OWNER_PID = 1;

        [DllImport("iphlpapi.dll")]
        public static extern uint GetExtendedTcpTable(byte[] pTcpTable, ref int pdwSize, bool bOrder, int ulAf, int TableClass, uint Reserved);

        [DllImport("iphlpapi.dll")]
        public static extern uint GetExtendedUdpTable(byte[] pUdpTable, ref int pdwSize, bool bOrder, int ulAf, int TableClass, uint Reserved);

        /// <summary>
        /// Returns the owner-PID table of the protocol: the entry count, then the rows. The size
        /// is asked first; the loop repeats while the table grows between the two calls.
        /// </summary>
        public static byte[] GetTable(IpHlp.Protocol proto)
        {
            int iSize = 0;
            byte[] aTable;
            uint uRet;
            do {
                aTable = new byte[Math.Max(iSize, 4)];
                if (proto == IpHlp.Protocol.TCP)
                    uRet = GetExtendedTcpTable(aTable, ref iSize, true, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0);
                else
                    uRet = GetExtendedUdpTable(aTable, ref iSize, true, AF_INET, UDP_TABLE_OWNER_PID, 0);
            } while (uRet == ERROR_INSUFFICIENT_BUFFER);

            if (uRet != NO_ERROR) return new byte[4];
            return aTable;
        }

        /// <summary>
        /// Reverse lookup of an address. Returns the address itself when it has no name.
        /// </summary>
        public static string GetHostName(string sIP)
        {
            try {
                return Dns.GetHostEntry(IPAddress.Parse(sIP)).HostName;
            } catch {
                return sIP;
            }
        }
    }

    /// <summary>
    /// Compares field by field in the given order until one differs. Addresses compare
    /// numerically, names as text, ports, PID and state as numbers.
    /// </summary>
    public class TcpUdpConnectionComparer : IComparer<IpHlp.TcpUdpConnection>
    {
        public enum SortFields { State, Protocol, LocalName, LocalPort, RemoteName, RemotePort, PID, LocalIP, RemoteIP, ProcName }

        private SortFields[] aFields;
        private bool bAscending;

        public TcpUdpConnectionComparer(SortFields[] aSortFields, bool bAsc)
        {
            aFields = aSortFields;
            bAscending = bAsc;
        }

        public int Compare(IpHlp.TcpUdpConnection x, IpHlp.TcpUdpConnection y)
        {
            int iRet;
            foreach (SortFields field in aFields) {
                iRet = CompareField(field, x, y);
                if (iRet != 0) return bAscending ? iRet : -iRet;
            }
            return 0;
        }

        private static int CompareField(SortFields field, IpHlp.TcpUdpConnection x, IpHlp.TcpUdpConnection y)
        {
            switch (field) {
                case SortFields.State: return x.State.CompareTo(y.State);
                case SortFields.Protocol: return x.Protocol.CompareTo(y.Protocol);
                case SortFields.LocalName: return string.Compare(x.LocalHostName, y.LocalHostName);
                case SortFields.LocalPort: return x.LocalEndPoint.Port.CompareTo(y.LocalEndPoint.Port);
                case SortFields.RemoteName: return string.Compare(x.RemoteHostName, y.RemoteHostName);
                case SortFields.RemotePort: return x.RemoteEndPoint.Port.CompareTo(y.RemoteEndPoint.Port);
                case SortFields.PID: return x.PID.CompareTo(y.PID);
                case SortFields.LocalIP: return CompareIP(x.LocalEndPoint.Address, y.LocalEndPoint.Address);
                case SortFields.RemoteIP: return CompareIP(x.RemoteEndPoint.Address, y.RemoteEndPoint.Address);
                case SortFields.ProcName: return string.Compare(x.ProcName, y.ProcName);
                default: return 0;
            }
        }

        private static int CompareIP(IPAddress ipX, IPAddress ipY)
        {
            byte[] aX = ipX.GetAddressBytes();
            byte[] aY = ipY.GetAddressBytes();
            for (int i = 0; i < aX.Length && i < aY.Length; i++) {
                if (aX[i] != aY[i]) return aX[i].CompareTo(aY[i]);
            }
            return aX.Length.CompareTo(aY.Length);
        }
    }
}
