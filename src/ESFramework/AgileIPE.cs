/*
 * Holds an IP address as trimmed text plus a port, and builds a matching IPEndPoint from them only
 * when first asked. Setting either value drops the cached endpoint, so the next read parses the
 * current values again. Instances come from separate values, an existing IPEndPoint, or
 * "address:port" text. Two instances are equal when their address text and port match.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace ESFramework
{
    /// <summary>
    /// IP+Port
    /// </summary>
    [Serializable]
    public sealed class AgileIPE : IEquatable<AgileIPE>
    {
        private string ipAddress = "";
        /// <summary>
        /// The IPAddress's string presention.
        /// </summary>
        public string IPAddress 
        {
            get { return ipAddress; }
            set 
            {
                ipAddress = value;
                // Trimming here means every constructor and comparison sees the address without
                // surrounding whitespace, while null is stored as null.
                if(ipAddress!=null) ipAddress = ipAddress.Trim();
                ipeCache = null;
            }
        }

        private int port = 0;
        /// <summary>
        /// Port
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; ipeCache = null; }
        }

        private IPEndPoint ipeCache = null;
        /// <summary>
        /// Convert into IPEndPoint object.
        /// </summary>
        public IPEndPoint IPEndPoint
        {
            get 
            {
                // Built on first read and cleared when IPAddress or Port changes. Parse throws if
                // the text is null or not a valid address.
                if (ipeCache == null) ipeCache = new IPEndPoint(System.Net.IPAddress.Parse(ipAddress), port);
                return ipeCache;
            }
        }

        public AgileIPE()
        {
        }

        public AgileIPE(string ip, int thePort)
        {
            this.IPAddress = ip;
            this.Port = thePort;
        }

        public AgileIPE(IPEndPoint ipe)
        {
            this.IPAddress = ipe.Address.ToString();
            this.Port = ipe.Port;
        }

        /// <summary>
        ///  such as "192.168.138.87:3100"
        /// </summary>
        /// <param name="addressAndPort"></param>
        public AgileIPE(string addressAndPort)
        {
            string[] s = addressAndPort.Split(':');
            this.IPAddress = s[0];
            this.Port = int.Parse(s[1]);
        }

        public override string ToString()
        {
            // Produces the same "address:port" shape that the string constructor splits apart.
            return string.Format("{0}:{1}", this.ipAddress, this.port);
        }

        public bool Equals(AgileIPE other)
        {
            if (ReferenceEquals(other, null)) return false;
            // Compares the address text ordinally rather than parsed addresses, so two different
            // spellings of one address are unequal.
            return this.ipAddress == other.ipAddress && this.port == other.port;
        }

        public override bool Equals(object obj)
        {
            AgileIPE other = obj as AgileIPE;
            return other != null && Equals(other);
        }

        public static bool operator ==(AgileIPE a, AgileIPE b)
        {
            // Two nulls are equal and exactly one null is unequal, so Equals is reached only with
            // a non-null left side.
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(AgileIPE a, AgileIPE b)
        {
            return !(a == b);
        }
    }
}
