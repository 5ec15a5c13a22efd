/*
 * Turns textual VCP command names and their feature parameters into HIF request packets, and
 * checks and formats the raw responses. CreateRequest sends each name to a nested builder, which
 * reads the leaf address, size or data from the parameters. A response is checked by reading the
 * VCP header's return code and, for HIF payloads, the packet's own return code. ParseResponse then
 * splits a response into codes and payload, either for hex formatting or for reading the EPROM
 * status byte.
 */
using Privito.Common;
using Privito.Common.Converters;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering.Hif;
using System;

namespace CydaLio
{
    public static partial class VcpCommandHelper
    {
        /// <summary>
        /// Leaf shared by both EPROM commands: VCPEPR writes raw data to it, and VCPEPRWAIT writes
        /// a status-read request to it.
        /// </summary>
        private const uint EpromLeafAddress = 0x010100;

        public static HifPacket CreateRequest(string command, FeatureParameters parameters)
        {
            // Matching is exact and case-sensitive, so "vcpget" falls to the default branch and
            // throws.
            switch (command)
            {
                case "VCPGET":
                    return VcpGet.CreateRequest(parameters);
                case "VCPSET":
                    return VcpSet.CreateRequest(parameters);
                case "VCPGETP":
                    return VcpGetP.CreateRequest(parameters);
                case "VCPEPR":
                    return VcpEpr.CreateRequest(parameters);
                case "VCPEPRWAIT":
                    return VcpEprWait.CreateRequest(parameters);
                default:
                    throw new Exception("Unknown command: " + command);
            }
        }

        public static string ParseAndFormatResponse(byte[] response)
        {
            VcpReturnCode responseCode;
            HifReturnCode asyncResponseCode;
            byte[] payload;

            ParseResponse(response, out responseCode, out asyncResponseCode, out payload);

            // Output is the VCP code as 2 hex digits, a literal "00", the async code as 4 hex
            // digits and then the payload hex with no separator. For example, code 1, async code 2
            // and payload {0xAB} give "01000002" followed by the payload's hex.
            return $"{(byte)responseCode:X02}00{(ushort)asyncResponseCode:X04}{payload.ToHexString("")}";
        }

        /// <summary>
        /// Length checks run before the "0x" prefix is stripped, so the prefix counts toward the
        /// even length. "0x1A2B" gives {0x1A, 0x2B}, "0xABC" is rejected as odd, and "0x" alone
        /// yields an empty array. An uppercase "0X" is not stripped, and Convert.ToByte then throws
        /// FormatException on it, as it does on any non-hex pair.
        /// </summary>
        private static byte[] ConvertHexNumberToByteArray(string input)
        {
            if (input.Length == 0)
            {
                throw new ArgumentException("request is an empty string");
            }

            if (input.Length % 2 != 0)
            {
                throw new ArgumentException("request contains odd number of digits: " + input);
            }

            if (input.StartsWith("0x"))
            {
                input = input.Substring(2);
            }

            var result = new byte[input.Length / 2];

            for (var i = 0; i < input.Length; i += 2)
            {
                var b = Convert.ToByte(input.Substring(i, 2), 16);
                var j = i / 2;
                result[j] = b;
            }

            return result;
        }

        public static void ThrowExceptionIfResponseReturnCodesAreNotOk(byte[] response)
        {
            ThrowExceptionIfResponseReturnCodesAreNotOk(new VcpFrame(response));
        }

        public static void ThrowExceptionIfResponseReturnCodesAreNotOk(VcpFrame frame)
        {
            var vcpReturnCode = frame.Header.RetCode;
            // Any VCP code other than Ok is an error.
            var vcpReturnCodeIsError = vcpReturnCode != VcpReturnCode.Ok;

            var asyncReturnCode = HifReturnCode.Ok;
            var hifReturnCodeIsError = false;
            // The HIF code is checked only when the payload is a HIF packet; for other payload
            // types only the VCP code decides.
            if (frame.Header.PayloadType == VcpType.Hif)
            {
                var packet = new HifPacket(frame.Payload.Bytes);
                asyncReturnCode = packet.RetCode;
                switch (asyncReturnCode)
                {
                    case HifReturnCode.Ok:
                    // WaitForCompletion counts as success, so a pending asynchronous operation
                    // passes the check.
                    case HifReturnCode.WaitForCompletion:
                        break;
                    default:
                        hifReturnCodeIsError = true;
                        break;
                }
            }

            if (vcpReturnCodeIsError || hifReturnCodeIsError)
            {
                // The message gives each code both as a hex number and as its enum name, plus the
                // whole frame in hex.
                throw new Exception(
                    $"VCP Response contains an error code. VCP code: 0x{vcpReturnCode:X}={vcpReturnCode:G}, HostIf code: 0x{asyncReturnCode:X}={asyncReturnCode:G}, response: {frame.Bytes.ToHexString("")}");
            }
        }

        public static class VcpGet
        {
            public static HifPacket CreateRequest(FeatureParameters parameters)
            {
                // The address is parsed as hex, while the size goes through
                // Convert.ToUInt16(string), which reads decimal.
                var address = parameters.GetCustom(ParameterId.LeafAddress, t => Convert.ToUInt32(t, 16));
                var size = parameters.GetCustom(ParameterId.LeafSize, Convert.ToUInt16);
                return HifPacket.CreateGetRequest(address, size);
            }
        }

        public static class VcpGetP
        {
            public static HifPacket CreateRequest(FeatureParameters parameters)
            {
                var address = parameters.GetCustom(ParameterId.LeafAddress, t => Convert.ToUInt32(t, 16));
                var size = parameters.GetCustom(ParameterId.LeafSize, Convert.ToUInt16);
                // Parameter bytes come from HexToBytes, not from ConvertHexNumberToByteArray, so
                // the length and prefix checks above do not apply here.
                var data = parameters[ParameterId.LeafParameter].HexToBytes();
                return HifPacket.CreateGetPRequest(address, size, data);
            }
        }

        public static class VcpSet
        {
            public static HifPacket CreateRequest(FeatureParameters parameters)
            {
                var address = parameters.GetCustom(ParameterId.LeafAddress, t => Convert.ToUInt32(t, 16));
                // The identity selector returns the raw string, which is then checked and
                // converted by ConvertHexNumberToByteArray.
                var leafData = ConvertHexNumberToByteArray(parameters.GetCustom(ParameterId.LeafData, t => t));
                return HifPacket.CreateSetRequest(address, leafData);
            }
        }

        public static class VcpEpr
        {
            public static HifPacket CreateRequest(FeatureParameters parameters)
            {
                var data = ConvertHexNumberToByteArray(parameters.GetCustom(ParameterId.LeafData, t => t));
                return HifPacket.CreateSetRequest(EpromLeafAddress, data);
            }
        }

        public static class VcpEprWait
        {
            public static HifPacket CreateRequest(FeatureParameters parameters)
            {
                // InitReadStatus fills the leaf with a status-read request; writing it to the
                // EPROM leaf asks the device for its status register.
                var leaf = new EpromLeaf();
                leaf.InitReadStatus();
                return HifPacket.CreateSetRequest(EpromLeafAddress, leaf.Data);
            }

            public static EpromStatus ParseEpromStatusRegisterFromResponse(byte[] response)
            {
                ThrowExceptionIfResponseReturnCodesAreNotOk(response);
                // The return codes are discarded because the check above has already thrown on any
                // error.
                ParseResponse(response, out _, out _, out byte[] payload);
                return ParseStatusRegisterFromLeafData(payload);
            }

            public static EpromStatus ParseStatusRegisterFromLeafData(byte[] leafData)
            {
                // The status register is byte index 3 of the leaf data; a payload shorter than 4
                // bytes throws IndexOutOfRangeException.
                return (EpromStatus)leafData[3];
            }
        }
    }
}
