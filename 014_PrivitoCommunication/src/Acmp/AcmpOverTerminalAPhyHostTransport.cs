/*
 * Carries ACMP register reads and writes by typing aphy_host commands into a serial shell and
 * parsing the printed text. Exchange decodes the request, runs ReadReg or WriteReg for each
 * register, stores the values and statuses in the same message and serializes it back. Each
 * operation flows through RunRegOperation, RunAPhyHost, RunCommand and ReceiveResponse. The
 * command is sent after a Ctrl-C and is followed by an echo of a random end marker that carries
 * the shell exit code; output is gathered until that marker appears or time runs out. Regexes then
 * pull the status, value and error lines into a RegOperationInfo, which is logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Privito.Communication.APhy;
using Privito.Communication.Dbg;
using Privito.Common.Bytes;
using Privito.Common;

namespace Privito.Communication.Acmp
{
    /// <summary>
    /// APHY transport over serial port using APHY host utility.
    /// It operates as a terminal.
    /// </summary>
    public class AcmpOverTerminalAPhyHostTransport : ITransport
    {
        private IInterface _port;
        private AcmpOverTerminalAPhyHostPortName _def;
        /// <summary>
        /// Lazily captures the text after "Status:" up to the first "_E", matched against output
        /// with CR and LF removed; for example, "Status: NATIVE_SUCCESS_E" yields NATIVE_SUCCESS.
        /// </summary>
        private const string StatusPattern = @"Status:\s*(.*?)_E";
        private const string NativeSuccess = "NATIVE_SUCCESS";

        public AcmpOverTerminalAPhyHostTransport(IInterface port)
        {
            _port = port;
            // The definition must be an AcmpOverTerminalAPhyHostPortName; RunAPhyHost and
            // RunRegOperation cast to it again to read APhyHostPath and I2cBus.
            _def = _port.Definition as AcmpOverTerminalAPhyHostPortName
                ?? throw new Exception("AcmpOverTerminalAPhyHostPortName expected.");
        }

        public ProtocolType Protocol => ProtocolType.Acmp;
        public string PortName => _port.Name;
        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            context.ApplyCommunicationOptions(PortDefinition);

            // The decoded message object is filled in place and serialized at the end, so the
            // reply carries the request fields plus the results.
            var message = APhySdkMessage.Create(request);
            if (message is acmp_read_rif_reg singleRead)
            {
                singleRead.pData = ReadReg(_port, context, singleRead.logical, singleRead.physical, singleRead.address, out var status);
                singleRead.@return = status;
            }
            else if (message is acmp_read_rif_registers multiRead)
            {
                var overallStatus = NativeStatusEnum.NATIVE_SUCCESS;
                // Registers are read one by one, each as its own shell command round trip.
                for (int i = 0; i < multiRead.pRegsArray.Length; i++)
                {
                    var address = multiRead.pRegsArray[i].address;
                    // The first non-success register status becomes the overall return; a
                    // transport failure still throws and aborts the whole batch.
                    multiRead.pRegsArray[i].value = ReadReg(_port, context, multiRead.logical, multiRead.physical, address, out var regStatus);
                    if (overallStatus == NativeStatusEnum.NATIVE_SUCCESS && regStatus != NativeStatusEnum.NATIVE_SUCCESS)
                    {
                        overallStatus = regStatus;
                    }
                }
                multiRead.@return = overallStatus;
            }
            else if (message is acmp_write_rif_reg singleWrite)
            {
                WriteReg(_port, context, singleWrite.logical, singleWrite.physical, singleWrite.address, singleWrite.data, out var status);
                singleWrite.@return = status;
            }
            else
            {
                // Only these three message types are served; any other type throws before a
                // command is sent.
                throw new Exception($"Unsupported message type: {message.GetType()}.");
            }

            return message.Serialize();
        }

        /// <summary>
        /// Always asks for 4 bytes. Transport failures throw, while a device status other than
        /// success is returned through status rather than thrown.
        /// </summary>
        public static uint ReadReg(IInterface port, TransportContext context, byte logical, byte physical, uint regAddress, out NativeStatusEnum status)
        {
            var consoleInfo = RunRegOperation(port, context, regAddress, 4, logical, physical, "read");
            ThrowOnTransportError(consoleInfo, "Read register failed");
            // ThrowOnTransportError has passed, and TransportSuccess requires Status.HasValue, so
            // Status is set at this point.
            status = consoleInfo.Status!.Value;
            // If the value is missing or unparseable and the status is success, this throws; with
            // a failure status it returns 0 and leaves the status for the caller.
            if (consoleInfo.RegValue == null)
            {
                if (status == NativeStatusEnum.NATIVE_SUCCESS)
                {
                    throw new TransportFailedException("Read register failed: " + string.Join("\n", consoleInfo.Errors));
                }
                return 0;
            }
            return ByteConverter.ToUInt32(consoleInfo.RegValue, 0);
        }

        /// <summary>
        /// Executes aphy_host within serial terminal.
        /// </summary>
        public static void WriteReg(IInterface port, TransportContext context, byte logical, byte physical, uint regAddress, uint regValue, out NativeStatusEnum status)
        {
            // RunRegOperation hex-encodes the value and passes it in place of --read-data-len; the
            // readLength of 0 is not used for writes.
            var data = ByteConverter.GetBytes(regValue);
            var consoleInfo = RunRegOperation(port, context, regAddress, 0, logical, physical, "write", data);
            ThrowOnTransportError(consoleInfo, "Write register failed");
            status = consoleInfo.Status!.Value;
        }

        /// <summary>
        /// Collects one operation's results in stages: RunCommand fills Request, Response, Errors
        /// and RetCode; RunAPhyHost adds [ERROR] lines; RunRegOperation sets Status and RegValue.
        /// Success reads Status.Value only after TransportSuccess has confirmed that it exists.
        /// </summary>
        private class RegOperationInfo
        {
            /// <summary>
            /// Request from host.
            /// </summary>
            public string? Request { get; set; }

            /// <summary>
            /// Response from AcPhy.
            /// </summary>
            public string? Response { get; set; }

            /// <summary>
            /// Exit code from aphy_host in AcPhy.
            /// </summary>
            public int? RetCode { get; set; }

            /// <summary>
            /// APhy host error lines. If empty, aphy_host completes successfully.
            /// </summary>
            public List<string> Errors { get; set; } = new();

            /// <summary>
            /// Register value read from AcPhy. Null, if error occurred.
            /// </summary>
            public byte[]? RegValue { get; set; }

            /// <summary>
            /// APhy host operation oveall status. Null, if error occurred, see <see cref="TransportSuccess"/> and <see cref="Errors"/>.
            /// </summary>
            public NativeStatusEnum? Status { get; set; }

            /// <summary>
            /// True, if ran with no error (see <see cref="Errors"/>).
            /// </summary>
            public bool TransportSuccess => RetCode == 0 && Status.HasValue;

            /// <summary>
            /// True, if operation completed successfully.
            /// </summary>
            public bool Success => TransportSuccess && Status.Value == NativeStatusEnum.NATIVE_SUCCESS;
        }

        /// <summary>
        /// Writes the raw console text and exit code at Info level, then each collected error line
        /// at Warn level.
        /// </summary>
        private static void DoLogging(IInterface port, RegOperationInfo exchange)
        {
            Logs.Get(port.Name).Info("Console Response: " + exchange.Response.ToLiteralMultiline());
            Logs.Get(port.Name).Info($"    aphy_host retcode: {exchange.RetCode}");

            if (exchange.Errors?.Count > 0)
            {
                Logs.Get(port.Name).Warn($"    See {exchange.Errors.Count} console errors lines below:");
                foreach (var error in exchange.Errors)
                {
                    Logs.Get(port.Name).Warn($"    " + error.ToLiteral());
                }
            }
        }

        /// <summary>
        /// <paramref name="aphyHostArgs"/> appended after aphy_host path.
        /// </summary>
        private static RegOperationInfo RunAPhyHost(IInterface port, string aphyHostArgs, TransportContext context)
        {
            // The host path is quoted so that a path with spaces stays one shell word; the
            // arguments follow unquoted.
            var command = $"\"{(port.Definition as AcmpOverTerminalAPhyHostPortName).APhyHostPath}\" " + aphyHostArgs;
            var response = RunCommand(port, command, context);

            // Extract all error lines.
            var errorMatches = Regex.Matches(response.Response!, @"\[ERROR\].*", RegexOptions.Multiline).Cast<Match>();
            // Because . stops at a newline, each match is one [ERROR] line taken from the raw,
            // unstripped response.
            response.Errors.AddRange(errorMatches.Select(match => match.Value));

            // Check retcode.
            if (response.RetCode != 0)
            {
                // RetCode is null when no end marker arrived, and null differs from 0, so a
                // timeout also records an exit-code error here.
                AppendError(response.Errors, $"Exit code \"{response.RetCode}\" is nonzero");
            }

            return response;
        }

        /// <summary>
        /// Two random bytes give four Base64 characters ending in one '=', so three characters
        /// remain. Mapping '+' and '/' to '_' leaves only letters, digits and underscores, which
        /// need no escaping in the shell or the regex.
        /// </summary>
        private static string CreateRandomString(Random random, int sizeInBytes)
        {
            var binaryData = new byte[sizeInBytes];
            random.NextBytes(binaryData);
            var base64String = Convert.ToBase64String(binaryData).TrimEnd('=');
            var safeBase64String = base64String.Replace('+', '_').Replace('/', '_');
            return safeBase64String;
        }

        /// <summary>
        /// Executes <paramref name="command"/> in serial terminal.
        /// </summary>
        private static RegOperationInfo RunCommand(IInterface port, string command, TransportContext context, int timeoutMs = 1000)
        {
            var random = new Random();
            // The leading underscore makes "$" plus commandId a valid shell variable name that is
            // normally unset.
            var commandId = "_" + CreateRandomString(random, 2);
            var endMarkerId = CreateRandomString(random, 2);

            // Order of items in uniqueEndMarkerPattern is important because uniqueEndMarkerPattern might be
            // concatenated with a newline and double quote.
            var uniqueEndMarkerPattern = endMarkerId + @"\((\d+)\)";

            // uniqueEndMarkerPattern1 is similar uniqueEndMarkerPattern, but more fast to find.
            var uniqueEndMarkerPattern1 = endMarkerId + @"(";

            // The shell expands the unset $_ variable to nothing and $? to the exit status of the
            // command before ';'. With endMarkerId Ab9, the output holds Ab9(0) on success, while
            // the terminal's echo of the typed line shows Ab9$_xY($?) and cannot match the end
            // pattern.
            var endMarkerCommand = "echo \"" + endMarkerId + "$" + commandId + "(" + "$?" + ")" + "\"";

            char ctrlC = (char)3;
            // Ctrl-C (0x03) comes first to clear any partial input or running program at the
            // prompt. The ';' makes the marker echo run whatever the host command's exit status,
            // and \n submits the line.
            var fullCommand = $"{ctrlC}{command} ; {endMarkerCommand}\n";

            Logs.Get(port.Name).Info("Console Request: " + fullCommand.ToLiteral());

            // ASCII encoding turns any non-ASCII character in the path or arguments into '?'.
            byte[] fullCommandBytes = Encoding.ASCII.GetBytes(fullCommand);
            port.Send(fullCommandBytes, context);

            var (response, errors, retCode) = ReceiveResponse(port, context, timeoutMs, uniqueEndMarkerPattern1, uniqueEndMarkerPattern);

            return new RegOperationInfo()
            {
                Request = fullCommand,
                Response = response,
                Errors = errors,
                RetCode = retCode,
            };
        }

        /// <summary>
        /// Polls port.Receive until the end marker appears or timeoutMs passes. The timeout is
        /// checked only before each Receive, so a slow Receive can run past it. A timeout adds an
        /// error and leaves retCode null.
        /// </summary>
        private static (string response, List<string> errors, int? retCode) ReceiveResponse(IInterface port, TransportContext context, int timeoutMs, string endMarkerPart1, string endMarkerPattern)
        {
            var errors = new List<string>();

            string response = "";

            var sw = Stopwatch.StartNew();
            // CR and LF are left out of this copy, so a marker broken by a line wrap or split
            // across chunks still matches as one string.
            string responseNoTerms = "";
            bool uniqueEndMarkerPart1Seen = false;
            Match uniqueEndMarkerMatch = null;
            while (true)
            {
                if (sw.ElapsedMilliseconds > timeoutMs)
                {
                    AppendError(errors, $"Timeout {timeoutMs} ms has reached before getting the result");
                    break;
                }

                var responseNow = Encoding.ASCII.GetString(port.Receive(context));
                response += responseNow;

                // Responses usually come immediately, but sometimes they don't.
                responseNoTerms += responseNow.Replace("\n", "").Replace("\r", "");
                // Once the cheap Contains check succeeds it stays true, and the full regex is then
                // rerun over all the collected text on each pass.
                uniqueEndMarkerPart1Seen = uniqueEndMarkerPart1Seen || responseNoTerms.Contains(endMarkerPart1);
                if (uniqueEndMarkerPart1Seen)
                {
                    // Use a pattern that doesn't include newlines, which sometimes appear at random places, to locate the end marker.
                    uniqueEndMarkerMatch = Regex.Match(responseNoTerms, endMarkerPattern);
                }
                else
                {
                    uniqueEndMarkerMatch = null;
                }

                if (uniqueEndMarkerPart1Seen && uniqueEndMarkerMatch != null && uniqueEndMarkerMatch.Success)
                {
                    break;
                }
            }

            // The group matched \d+, so it parses as digits; with no match the code stays null.
            int? retCode = uniqueEndMarkerMatch != null && uniqueEndMarkerMatch.Success ? int.Parse(uniqueEndMarkerMatch.Groups[1].Value) : (int?)null;
            return (response, errors, retCode);
        }

        /// <summary>
        /// Throws only for transport-level failure: a nonzero or missing exit code, or no parsable
        /// status. A parsed status other than success passes through.
        /// </summary>
        private static void ThrowOnTransportError(RegOperationInfo info, string errorMessage)
        {
            if (!info.TransportSuccess)
            {
                throw new TransportFailedException(errorMessage + ": " + string.Join("\n", info.Errors));
            }
        }

        /// <summary>
        /// Builds, runs and parses one aphy_host read or write. For a read at 0x1234 with logical
        /// 0x1A and physical 0x2, the arguments are "read &lt;I2cBus&gt; 00001234 --read-data-len 4
        /// --i2c-pair 1A-2 ".
        /// </summary>
        private static RegOperationInfo RunRegOperation(IInterface port, TransportContext context,
            uint regAddress, int readLength, byte i2cLogical, byte i2cPhysical,
            string operation, byte[] data = null, string otherArgs = "")
        {
            // Convert args.
            string i2cBus = (port.Definition as AcmpOverTerminalAPhyHostPortName).I2cBus;
            var hexData = data == null ? string.Empty : HexString.ToHex(data);
            // For writes, this slot carries the hex data instead of a length.
            var hexLength = operation == "read" ? $"--read-data-len {readLength}" : hexData;

            // Compose command.
            var command = $"{operation} {i2cBus} {regAddress:X8} {hexLength} --i2c-pair {i2cLogical:X}-{i2cPhysical:X} {otherArgs}";

            // Run APhy host available in lab vendor OS image.
            var info = RunAPhyHost(port, command, context);

            // Remove newlines.
            var responseNoTerms = info.Response!.Replace("\n", "").Replace("\r", "");

            // Check status.
            var statusAsStr = GetMatchedValue(responseNoTerms, StatusPattern);
            // With no Status line the value is null. That both records this error and makes
            // TryParse fail, leaving Status null so that ThrowOnTransportError throws.
            if (statusAsStr != NativeSuccess)
            {
                AppendError(info.Errors, $"Status \"{statusAsStr}\" is not NATIVE_SUCCESS");
            }

            // Save status.
            if (Enum.TryParse<NativeStatusEnum>(statusAsStr, out var statusEnumValue))
            {
                // Text that is not a known enum name or number leaves Status null.
                info.Status = statusEnumValue;
            }

            if (operation == "read")
            {
                byte[] data2 = null;
                // The tripled braces emit a literal quantifier, so readLength 4 requires exactly 8
                // hex digits after ", Value:".
                var hexValue = GetMatchedValue(responseNoTerms, $@",\s*Value:\s*([A-Fa-f0-9]{{{readLength * 2}}})");
                if (hexValue != null)
                {
                    try
                    {
                        data2 = HexString.ToBytes(hexValue);
                    }
                    catch
                    {
                        AppendError(info.Errors, $"Failed to parse hex value \"{hexValue}\"");
                    }
                }
                else
                {
                    AppendError(info.Errors, $"Failed to find read value");
                }

                // Null when the value was missing or failed to parse; ReadReg checks for this.
                info.RegValue = data2;
            }

            // Any failure, including a device status other than success, appends the whole raw
            // output as a final error entry.
            if (!info.Success)
            {
                AppendError(info.Errors, "Due to previous errors detected, full output appended below", info.Response);
            }

            // Always log.
            DoLogging(port, info);

            return info;
        }

        /// <summary>
        /// Returns capture group 1 of the first match, or null when nothing matches; the callers'
        /// patterns must therefore contain a group.
        /// </summary>
        private static string GetMatchedValue(string input, string pattern)
        {
            var regex = new Regex(pattern, RegexOptions.Multiline);
            var match = regex.Match(input);
            if (!match.Success)
            {
                return null;
            }

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Each entry reads "=== message ===", optionally followed on the next line by the output
        /// in literal form.
        /// </summary>
        private static void AppendError(List<string> errorLines, string message, string output = null)
        {
            errorLines.Add("=== " + message + " ===" + (output != null ? "\n" + output.ToLiteralMultiline() : ""));
        }
    }
}
