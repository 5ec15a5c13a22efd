/*
 * Wraps one request/response pair of a byte-level text protocol and checks both sides before
 * storing them. Bytes and strings are converted with ISO-8859-1, so regex patterns can be matched
 * against the raw bytes. The constructor validates the request through the virtual ValidateRequest
 * and throws on any error message. The Response setter does the same through ValidateResponse,
 * which uses the MinResponseLength and ResponsePattern values supplied by each subclass.
 * CreateByRequest picks the subclass from the request's first byte.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication.Dbg
{
    public abstract class DbgExchange
    {
        /// <summary>
        /// ISO-8859-1 maps each byte 0–255 to exactly one char, so GetString and GetBytes
        /// round-trip byte for byte and a string's length equals its byte count.
        /// </summary>
        private static readonly System.Text.Encoding _encoding = System.Text.Encoding.GetEncoding("iso-8859-1");

        public DbgExchange(string request) : this(GetBytes(request))
        {
        }

        /// <summary>
        /// ValidateRequest is virtual and runs here, before any derived constructor body, so
        /// overrides must not rely on fields that subclasses set in their own constructors.
        /// </summary>
        public DbgExchange(byte[] request)
        {
            string errorMessage = ValidateRequest(request);

            if (errorMessage != null)
            {
                throw new ArgumentException(errorMessage, nameof(request));
            }

            Request = request;
        }

        public byte[] Request { get; private set; }

        private byte[] _response;
        public byte[] Response
        {
            get => _response;
            // A rejected value throws before assignment, so the previously stored response is
            // kept.
            set
            {
                string errorMessage = ValidateResponse(value);

                if (errorMessage != null)
                {
                    throw new ArgumentException(errorMessage, nameof(value));
                }

                _response = value;
            }
        }

        public string RequestString => GetString(Request);

        public string ResponseString => GetString(Response);

        public virtual string ValidateRequest(byte[] request)
        {
            if (request == null)
            {
                return "Request is null.";
            }

            if (request.Length == 0)
            {
                return "Request is empty.";
            }

            // A null RequestPattern skips the format check. Regex.IsMatch is not anchored, so the
            // pattern may match anywhere in the decoded request.
            if ((RequestPattern != null) && !Regex.IsMatch(GetString(request), RequestPattern))
            {
                return string.Format("Request \"{0}\" does not match pattern \"{1}\".", GetString(request), RequestPattern);
            }

            return null;
        }

        public abstract uint MinResponseLength { get; }


        public virtual string ValidateResponse(byte[] response)
        {
            if (response == null)
            {
                return "Response is null.";
            }

            if (response.Length == 0)
            {
                return "Response is empty.";
            }

            // A length of 9 against a minimum of 26 fails here, before the pattern check is
            // reached.
            if (response.Length < MinResponseLength)
            {
                return string.Format("Response length {0} is less than minimal expected {1}", response.Length, MinResponseLength);
            }

            if (!Regex.IsMatch(GetString(response), ResponsePattern))
            {
                return string.Format("Response \"{0}\" does not match pattern \"{1}\".", GetString(response), ResponsePattern);
            }

            return null;
        }

        public bool IsResponseValid(byte[] response)
        {
            return ValidateResponse(response) == null;
        }

        public abstract string RequestPattern { get; }
        public abstract string ResponsePattern { get; }

        public static byte[] GetBytes(string input)
        {
            return _encoding.GetBytes(input);
        }

        public static string GetString(byte[] input)
        {
            return _encoding.GetString(input);
        }

        /// <summary>
        /// Only the first byte is inspected here. The full format is checked afterwards by the
        /// chosen subclass constructor, which throws ArgumentException if it fails.
        /// </summary>
        public static DbgExchange CreateByRequest(byte[] request)
        {
            DbgCommandType commandType = GetCommandType(request);

            switch (commandType)
            {
                case DbgCommandType.Read:
                    return new DbgReadExchange(request);
                case DbgCommandType.Write:
                    return new DbgWriteExchange(request);
                case DbgCommandType.Burn:
                    return new DbgBurnExchange(request);
                case DbgCommandType.Verify:
                    return new DbgVerifyExchange(request);
                default:
                    throw new InvalidOperationException("Unknown DbgCommandType enum member: " + commandType.ToString());
            }
        }

        private static DbgCommandType GetCommandType(byte[] request)
        {
            if (request.Length > 0)
            {
                byte requestTypeCode = request[0];

                if (0x72 == requestTypeCode)
                {
                    return DbgCommandType.Read;
                }

                if (0x77 == requestTypeCode)
                {
                    return DbgCommandType.Write;
                }

                if (0x42 == requestTypeCode)
                {
                    return DbgCommandType.Burn;
                }

                if (0x54 == requestTypeCode)
                {
                    return DbgCommandType.Verify;
                }
            }

            // This is reached for an empty request or an unrecognised first byte; the bytes are
            // reported as hyphen-separated hex.
            throw new ArgumentException(string.Format("Could not detect DbgCommandType by request: '{0}'", BitConverter.ToString(request)));
        }
    }
}
