/*
 * Models a read of one 32-bit value at an address. The address is taken from the request text, the
 * value from the response. The response pattern is built per instance so that only a reply echoing
 * the same address is accepted.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication.Dbg
{
    public class DbgReadExchange : DbgExchange
    {
        public DbgReadExchange(byte[] request) : base(request)
        {
            // Address parsing works here because the base constructor has already validated the
            // request against RequestPattern.
            _responsePattern = Address.ToString("X8") + "=(?<Value>[A-F0-9]{8})\\r\\nReady\\r\\n[\\0]?\\z";
        }

        /// <summary>
        /// The minimum of 26 is 8 address digits, '=', 8 value digits, "\r\n", "Ready" and "\r\n";
        /// an optional trailing NUL is allowed by the pattern.
        /// </summary>
        public override uint MinResponseLength => 26;

        public override string RequestPattern => "r(?<Address>[A-F0-9]{8})\\n";
        
        private string _responsePattern;
        public override string ResponsePattern => _responsePattern;

        public uint Address
        {
            get
            {
                // The first character is skipped and eight hex digits are read; for example
                // "r0000001A\n" gives 0x1A = 26.
                return Convert.ToUInt32(RequestString.Substring(1, 8), 16);
            }
        }

        public uint Value
        {
            get
            {
                if (Response == null)
                {
                    throw new InvalidOperationException("Response is null.");
                }

                return Convert.ToUInt32(Regex.Match(ResponseString, _responsePattern).Groups["Value"].Value, 16);
            }
        }

        public static DbgReadExchange Create(uint address)
        {
            return new DbgReadExchange(CreateRequest(address));
        }

        public static byte[] CreateRequest(uint address)
        {
            return GetBytes(string.Format("r{0:X8}\n", address));
        }

        public static byte[] CreateResponse(uint address, uint value)
        {
            return GetBytes(string.Format("{0:X8}={1:X8}\r\nReady\r\n", address, value));
        }
    }
}
