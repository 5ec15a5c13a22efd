/*
 * Models a verify exchange. The request carries a length byte and a data block, and the response
 * reports Pass, Fail or Failed. Validation checks that the length byte agrees with the request's
 * actual size.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication.Dbg
{
    public class DbgVerifyExchange : DbgExchange
    {
        public DbgVerifyExchange(byte[] request) : base(request)
        {
        }

        /// <summary>
        /// The minimum of 15 is "\r\n", "Pass", "\r\n", "Ready" and "\r\n", the shortest reply the
        /// pattern can match.
        /// </summary>
        public override uint MinResponseLength => 15;

        public override string RequestPattern => null;
        public override string ResponsePattern => "\\r\\n(?<Result>(Pass|Fail(ed)?))\\r\\nReady\\r\\n\\z";

        public byte[] Data
        {
            get
            {
                // The data starts at index 2, after the command byte and the length byte, and its
                // size is taken from the length byte.
                byte[] dataToVerify = new byte[Request[1]];
                Array.Copy(Request, 2, dataToVerify, 0, Request[1]);
                return dataToVerify;
            }
        }

        public bool Passed
        {
            get
            {
                if (Response == null)
                {
                    throw new InvalidOperationException("Response is null.");
                }

                // Both "Fail" and "Failed" give false; only the exact text "Pass" gives true.
                return Regex.Match(ResponseString, ResponsePattern).Groups["Result"].Value == "Pass";
            }
        }

        public override string ValidateRequest(byte[] request)
        {
            string error = base.ValidateRequest(request);

            if (error != null)
            {
                return error;
            }

            // The layout is command byte, length byte, data, then "\r\n", so the data length is
            // the total minus 4. For example, 3 data bytes make a 7-byte request whose second byte
            // is 3.
            if (request[1] != request.Length - 4)
            {
                return string.Format("Request data length {0} from second byte and actual data length {1} are not equal", request[1], (request.Length - 4));
            }

            return null;
        }

        public static DbgVerifyExchange Create(byte[] data)
        {
            return new DbgVerifyExchange(CreateRequest(data));
        }

        private static byte[] CreateRequest(byte[] data)
        {
            // The data length is written as a single char, which becomes the length byte checked
            // by ValidateRequest.
            return GetBytes(string.Format("T{0}{1}\r\n", Convert.ToChar(data.Length), GetString(data)));
        }
    }
}
