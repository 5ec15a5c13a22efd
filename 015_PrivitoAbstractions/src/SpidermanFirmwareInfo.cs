/*
 * Describes Lattice firmware with no chip side, built from numeric version bytes or from a version
 * string. Type, host mode and role come from the attached SpidermanServiceInfo. Each of them
 * reports null for versions below FW_1_2_2, whatever the service info holds. The string
 * constructor reads an eight-character dotted hex version followed by a type letter.
 */
using System;
using System.Globalization;

namespace Privito.Abstractions
{
    public class SpidermanFirmwareInfo : FirmwareInfo
    {
        public override ChipFamily Family => ChipFamily.Lattice;

        public override ChipSide Side => ChipSide.None;

        public SpidermanType? SpidermanType
        {
            get
            {
                if (!(Version >= FirmwareVersion.FW_1_2_2))
                    return null;

                return ServiceInfo.SpidermanType;
            }
        }

        public bool? HostMode
        {
            get
            {
                if (!(Version >= FirmwareVersion.FW_1_2_2))
                    return null;

                return ServiceInfo.HostMode;
            }
        }

        public SpidermanRole? Role
        {
            get
            {
                if (!(Version >= FirmwareVersion.FW_1_2_2))
                    return null;

                return ServiceInfo.Role;
            }
        }

        /// <summary>
        /// Each constructor replaces this whole. The version-gated properties dereference it, so a
        /// null value makes them throw once the version is at least FW_1_2_2.
        /// </summary>
        public SpidermanServiceInfo ServiceInfo { get; set; }

        public SpidermanFirmwareInfo(byte major, byte minor, byte patch, byte aSign, byte bSign, byte hostMode, byte role) : this(major, minor, patch)
        {
            ServiceInfo = new SpidermanServiceInfo(aSign, bSign, hostMode, role);
        }

        public SpidermanFirmwareInfo(byte major, byte minor, byte patch)
        {
            Version = new FirmwareVersion(major, minor, patch, 0);
            ServiceInfo = new SpidermanServiceInfo();
        }

        public SpidermanFirmwareInfo(string version)
        {
            ParseVersion(version);
        }

        void ParseVersion(string version)
        {
            Version = FirmwareVersion.Empty;
            ServiceInfo = new SpidermanServiceInfo();

            // Strings shorter than nine characters leave an empty version and default service
            // info. For example, 01.02.0AB gives version 1.2.10 and type B.
            if (version.Length >= 9)
            {
                var versionString = version.Substring(0, 8);
                Version = new FirmwareVersion(ParseVersionPart(versionString, 0), ParseVersionPart(versionString, 1), ParseVersionPart(versionString, 2));

                // Only the type is known from text; host mode and role bytes other than 0 and 1
                // leave HostMode and Role null.
                ServiceInfo = new SpidermanServiceInfo(0, 0, byte.MaxValue, byte.MaxValue)
                {
                    SpidermanType = version[8] == 'A' ? Privito.Abstractions.SpidermanType.A : version[8] == 'B' ? Privito.Abstractions.SpidermanType.B : new SpidermanType?()
                };
            }
        }

        /// <summary>
        /// Parts are read as hex, so 10 means sixteen. Missing parts and parts that are not hex
        /// bytes both become 0, so 1.2 yields patch 0 and 1.ZZ.3 yields minor 0. Only a blank
        /// string throws.
        /// </summary>
        static byte ParseVersionPart(string version, int part)
        {
            if (string.IsNullOrWhiteSpace(version))
                throw new ArgumentException("version");

            var versionParts = version.Split(".".ToCharArray());
            if (part >= versionParts.Length)
                return 0;

            byte result;
            if (!byte.TryParse(versionParts[part], NumberStyles.HexNumber, null, out result))
                return 0;

            return result;
        }

        /// <summary>
        /// Prints the numbers in decimal without the type letter. A string-parsed part 0A therefore
        /// shows as 10, and the text does not feed back into the string constructor unchanged.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", Version.Major, Version.Minor, Version.Patch).Trim();
        }
    }
}
