/*
 * Builds and checks a DBG burn request. The request is the letter B, one character holding the
 * data length, the data as text, and a closing CR LF. The response must be at least 9 bytes, and
 * its pattern is CR LF, Ready, CR LF.
 */
using System;

namespace Privito.Communication.Dbg
{
    public class DbgBurnExchange : DbgExchange
    {
        public DbgBurnExchange(byte[] request)
            : base(request)
        {
        }

        public override uint MinResponseLength
        {
            get
            {
                return 9;
            }
        }

        public override string RequestPattern
        {
            get
            {
                return null;
            }
        }

        public override string ResponsePattern
        {
            get
            {
                return @"\r\nReady\r\n";
            }
        }

        public byte[] Data
        {
            get
            {
                // Request[1] holds the data length and the data starts at index 2, so this copies
                // exactly that many bytes back out.
                byte[] data = new byte[Request[1]];
                Array.Copy(Request, 2, data, 0, Request[1]);
                return data;
            }
        }

        public override string ValidateRequest(byte[] request)
        {
            string error = base.ValidateRequest(request);
            if (error != null)
            {
                return error;
            }

            // The four framing bytes are B, the length byte, CR and LF. For example, 3 data bytes
            // give a 7-byte request, and 7 - 4 = 3 must equal request[1].
            if (request[1] != request.Length - 4)
            {
                return $"Request data length {request[1]} from second byte and actual data length {request.Length - 4} are not equal";
            }

            return null;
        }

        public static DbgBurnExchange Create(byte[] data)
        {
            return new DbgBurnExchange(CreateRequest(data));
        }

        private static byte[] CreateRequest(byte[] data)
        {
            // The length is written as one character, so it ends up in request[1], where Data and
            // ValidateRequest read it back.
            return GetBytes($"B{Convert.ToChar(data.Length)}{GetString(data)}\r\n");
        }
    }
}
