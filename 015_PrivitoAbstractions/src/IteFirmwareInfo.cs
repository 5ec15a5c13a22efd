/*
 * Reads ITE firmware info from an ASCII banner. The bytes must contain a match for the IT-prefixed
 * pattern, and the three characters after it become a numeric version through
 * FirmwareVersion.FromUInt32. IsValid applies the same pattern without throwing, so callers can
 * check data before constructing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Privito.Abstractions
{
    public class IteFirmwareInfo : FirmwareInfo
    {
        static readonly Regex _regex = new Regex(@"IT\d{4}_\d\.\d{4}(?<version>(\d|\0){3})");

        public override ChipFamily Family => ChipFamily.ITE;

        public IteFirmwareInfo(uint version)
        {
            Version = FirmwareVersion.FromUInt32(version);
        }

        public IteFirmwareInfo(byte[] data)
        {
            Deserialize(data);
        }

        public override void Deserialize(byte[] data)
        {
            var firmwareString = Encoding.ASCII.GetString(data);
            var match = _regex.Match(firmwareString);
            if(match.Success)
            {
                // A group that does not parse as an unsigned integer gives version 0 rather than
                // failing. For example, banner text IT1234_1.0000017 yields group 017 and version
                // 17.
                if(!uint.TryParse(match.Groups["version"].Value, out var version))
                    version = 0;

                Bytes = data;
                Version = FirmwareVersion.FromUInt32(version);
            }
            else
            {
                // Unlike a failed number parse, a missing pattern throws, and Bytes and Version
                // stay as they were.
                throw new Exception($"ASCII string \"{firmwareString}\" does not match pattern.");
            }
        }

        public override string ToString()
        {
            return Version.Raw.ToString();
        }

        public static bool IsValid(byte[] data)
        {
            var firmwareString = Encoding.ASCII.GetString(data);
            return _regex.IsMatch(firmwareString);
        }
    }
}
