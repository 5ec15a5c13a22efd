/*
 * Typed read-outs of HDCP-related leaves. Each class binds one leaf address in its constructor.
 * Its properties call CheckIsValid and then decode bytes of Data. Most of these leaves hold a
 * single status or flag byte. HdcpEngineStatusLeaf changes its default length and its decoded
 * fields with the chip firmware version. The two constructors that take a bool prefill Data with
 * one byte built from it.
 */
using System;

using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class HdmiOutHdcp1422AuthenticationStatusLeaf : Leaf
    {
        public HdmiOutHdcp1422AuthenticationStatusLeaf() : base(LeafAddresses.HdmiOutHdcp1422AuthenticationStatus, 1) { }

        public byte Status
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }

    public class HdmiInHdcp1422EncryptionStatusLeaf : Leaf
    {
        public HdmiInHdcp1422EncryptionStatusLeaf() : base(LeafAddresses.HdmiInHdcp1422EncryptionStatus, 1) { }

        public byte Status
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }

    public class HdmiOutHdcp1422EncryptionStatusLeaf : Leaf
    {
        public HdmiOutHdcp1422EncryptionStatusLeaf() : base(LeafAddresses.HdmiOutHdcp1422EncryptionStatus, 1) { }

        public byte Status
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }

    public class ConfigHdcpEngineInitializationLeaf : Leaf
    {
        /// <summary>
        /// The constructor passes 2 to the base and sets IsDynamicSize to true, but only Data[0] is
        /// decoded, through HdcpConfiguredProtocolTypeExtension.FromByte.
        /// </summary>
        public ConfigHdcpEngineInitializationLeaf() : base(LeafAddresses.ConfigHdcpEngineInitialization, 2) { }

        protected override bool IsDynamicSize => true;

        public HdcpConfiguredProtocolType ConfiguredType
        {
            get
            {
                CheckIsValid();
                return HdcpConfiguredProtocolTypeExtension.FromByte(Data[0]);
            }
        }
    }

    public class HdcpEngineStatusLeaf : Leaf
    {
        /// <summary>
        /// Passes no count to the base, so the length comes from the DefaultSize override below.
        /// </summary>
        public HdcpEngineStatusLeaf() : base(LeafAddresses.HdcpEngineStatus) { }

        protected override bool IsFirmwareSpecific => true;

        /// <summary>
        /// Three bytes from FW_4_1_38 on and two otherwise, including when Firmware is null.
        /// EncriptionDecriptionState reads the third byte only under the same version test.
        /// </summary>
        protected override ushort DefaultSize => Firmware != null && Firmware.Version >= FirmwareVersion.FW_4_1_38 ? (ushort)3 : (ushort)2;

        public HdcpStatus Status
        {
            get
            {
                CheckIsValid();
                return HdcpStatusFromByte(Data[0]);
            }
        }

        public HdcpActualProtocolType ActualType
        {
            get
            {
                CheckIsValid();
                return HdcpActualProtocolTypeExtension.FromByte(Data[1]);
            }
        }

        public bool? EncriptionDecriptionState
        {
            get
            {
                CheckIsValid();
                // Null on firmware before FW_4_1_38, where DefaultSize gives two bytes. From that
                // version on, any nonzero third byte reads as true.
                return Firmware.Version >= FirmwareVersion.FW_4_1_38 ? Convert.ToBoolean(Data[2]) : (bool?)null;
            }
        }

        /// <summary>
        /// Codes 0 to 6 map in order onto the HdcpStatus members shown. Any other byte throws, so
        /// Status raises an exception rather than falling back to a default.
        /// </summary>
        private static HdcpStatus HdcpStatusFromByte(byte code)
        {
            switch (code)
            {
                case 0: return HdcpStatus.NotSupported;
                case 1: return HdcpStatus.Disconnected;
                case 2: return HdcpStatus.Unauthenticated;
                case 3: return HdcpStatus.Authenticating;
                case 4: return HdcpStatus.LinkIntegrityFail;
                case 5: return HdcpStatus.Authenticated;
                case 6: return HdcpStatus.Repeater;
                default: throw new Exception("HdcpStatus with code " + code + " is not supported");
            }
        }
    }

    public class HdmiInTriggerHdcpEncryptionLeaf : Leaf
    {
        public HdmiInTriggerHdcpEncryptionLeaf() : base(LeafAddresses.HdmiInTriggerHdcpEncryption, 1) { }

        public HdmiInTriggerHdcpEncryptionLeaf(bool isEabled) : base(LeafAddresses.HdmiInTriggerHdcpEncryption, 1)
        {
            // Writes 1 for true and 0 for false. Enabled reads back true only for exactly 1, so a
            // device byte of 2 reads as false.
            Data = new byte[] { (byte)(isEabled ? 1 : 0) };
        }

        public bool Enabled
        {
            get
            {
                CheckIsValid();
                return Data[0] == 1;
            }
        }
    }

    public class HdmiOutEnableHdcpEncryptionLeaf : Leaf
    {
        /// <summary>
        /// Unlike its neighbours, it passes only the address to the base and no count.
        /// </summary>
        public HdmiOutEnableHdcpEncryptionLeaf() : base(LeafAddresses.HdmiOutEnableHdcpEncryption) { }

        public bool Enabled
        {
            get
            {
                CheckIsValid();
                return Data[0] == 1;
            }
        }
    }

    public class HdmiOutLocalMonitoringLeaf : Leaf
    {
        public HdmiOutLocalMonitoringLeaf() : base(LeafAddresses.HdmiOutLocalMonitoring, 1) { }

        public HdmiOutLocalMonitoringLeaf(bool value) : base(LeafAddresses.HdmiOutLocalMonitoring, 1)
        {
            // Convert.ToByte(bool) gives 1 or 0, which matches the == 1 test in Enabled.
            Data = new byte[] { Convert.ToByte(value) };
        }

        public bool Enabled
        {
            get
            {
                CheckIsValid();

                return Data[0] == 1;
            }
        }
    }
}
