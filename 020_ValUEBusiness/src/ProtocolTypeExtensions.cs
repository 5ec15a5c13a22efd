/*
 * Classifies ProtocolType values: GetName groups them under short display names, and each
 * predicate tells whether a protocol allows one feature or falls under one restriction. The
 * predicates compare against fixed lists and return false for any value not listed, whereas
 * GetName throws ArgumentException.
 */
using System;
using Privito.Communication;
using System.Diagnostics.CodeAnalysis;

namespace ValUE.Business
{
    public static class ProtocolTypeExtensions
    {
        public static string GetName(this ProtocolType type)
        {
            switch (type)
            {
                case ProtocolType.None: return "None";
                // Both base protocols share the name "Base" and three remote I2C or RCMP variants
                // share "HIF", so a name cannot be mapped back to one protocol.
                case ProtocolType.BaseI2c:
                case ProtocolType.BaseRcmp: return "Base";
                case ProtocolType.RemoteI2cUart: return "RIF";
                case ProtocolType.RemoteRcmpI2cAuto:
                case ProtocolType.RemoteRcmpI2c:
                case ProtocolType.RemoteI2cI2c: return "HIF";
                case ProtocolType.RemoteI2cEth: return "Eth";
                case ProtocolType.RemoteApb: return "A-PHY";
                case ProtocolType.RemoteAcmp: return "ACMP";
            }
            throw new ArgumentException("Invalid ProtocolType: " + type.ToString());
        }

        /// <summary>
        /// Every remote protocol named in GetName except RemoteAcmp supports monitoring.
        /// </summary>
        public static bool SupportsMonitoring(this ProtocolType type)
        {
            return type == ProtocolType.RemoteRcmpI2cAuto
                || type == ProtocolType.RemoteRcmpI2c
                || type == ProtocolType.RemoteI2cUart
                || type == ProtocolType.RemoteI2cI2c
                || type == ProtocolType.RemoteI2cEth
                || type == ProtocolType.RemoteApb;
        }

        /// <summary>
        /// Differs from SupportsVcpProgramming only by also accepting RemoteRcmpI2c.
        /// </summary>
        public static bool SupportsEdid(this ProtocolType type)
        {
            return type == ProtocolType.RemoteI2cUart
                || type == ProtocolType.RemoteI2cI2c
                || type == ProtocolType.RemoteI2cEth
                || type == ProtocolType.RemoteRcmpI2c;
        }

        public static bool SupportsMultiimage(this ProtocolType type)
        {
            return type == ProtocolType.BaseI2c
                || type == ProtocolType.BaseRcmp;
        }

        public static bool SupportsVcpProgramming(this ProtocolType type)
        {
            return type == ProtocolType.RemoteI2cUart
                || type == ProtocolType.RemoteI2cI2c
                || type == ProtocolType.RemoteI2cEth;
        }

        /// <summary>
        /// True for both base protocols and both remote RCMP-over-I2C variants, which is the set
        /// GetName labels Base or HIF minus RemoteI2cI2c.
        /// </summary>
        public static bool IsDiscoveryRestricted(this ProtocolType type)
        {
            return type == ProtocolType.BaseI2c
                || type == ProtocolType.BaseRcmp
                || type == ProtocolType.RemoteRcmpI2cAuto
                || type == ProtocolType.RemoteRcmpI2c;
        }

        /// <summary>
        /// Plain I2c and the two remote variants that run over I2C count; RemoteRcmpI2cAuto and
        /// BaseI2c do not.
        /// </summary>
        public static bool IsI2c(this ProtocolType type)
        {
            return type == ProtocolType.I2c
                || type == ProtocolType.RemoteI2cI2c
                || type == ProtocolType.RemoteRcmpI2c;
        }

        public static bool SupportsSwitching(this ProtocolType type)
        {
            return type == ProtocolType.BaseRcmp
                || type == ProtocolType.RemoteI2cUart;
        }
    }
}
