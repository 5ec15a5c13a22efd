/*
 * Models writing a 32-bit value to an address. Both numbers are parsed back from fixed positions
 * in the validated request text, and a bare "Ready" reply is accepted.
 */
using System;

namespace Privito.Communication.Dbg
{
    public class DbgWriteExchange : DbgExchange
    {
        public DbgWriteExchange(byte[] request) : base(request)
        {
        }

        /// <summary>
        /// The minimum of 9 is the length of "\r\nReady\r\n", the reply CreateResponse builds.
        /// </summary>
        public override uint MinResponseLength => 9;

        public override string RequestPattern => "w[A-F0-9]{8} [A-F0-9]{8}\\n";
        public override string ResponsePattern => "\\r\\nReady\\r\\n";

        public uint Address
        {
            get
            {
                return Convert.ToUInt32(RequestString.Substring(1, 8), 16);
            }
        }

        public uint Value
        {
            get
            {
                // Characters 1–8 hold the address and index 9 is the space, so the value's eight
                // hex digits start at index 10.
                return Convert.ToUInt32(RequestString.Substring(10, 8), 16);
            }
        }

        public static DbgWriteExchange Create(uint address, uint value)
        {
            return new DbgWriteExchange(CreateRequest(address, value));
        }

        private static byte[] CreateRequest(uint address, uint value)
        {
            return GetBytes(string.Format("w{0:X8} {1:X8}\n", address, value));
        }

        public static byte[] CreateResponse()
        {
            return GetBytes("\r\nReady\r\n");
        }
    }
}
