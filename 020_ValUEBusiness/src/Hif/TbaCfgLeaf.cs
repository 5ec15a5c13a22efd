/*
 * Serializes a test bus capture configuration into the TbaCfg leaf payload and parses it back.
 * Init writes fixed fields and then three optional sections, each led by a marker or count byte,
 * and ParseConfiguration reads the same sequence with ByteReader, so the two must change together.
 * BuildPayload and the Configuration getter convert between this leaf and TbaLoggingConfiguration,
 * and the small classes at the end hold the optional sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class TbaCfgLeaf : Leaf
    {
        /// <summary>
        /// The payload length depends on which optional sections are present, so it is not fixed.
        /// </summary>
        protected override bool IsDynamicSize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Leaves Data unset, for a leaf whose payload is to be filled before Configuration is
        /// read.
        /// </summary>
        public TbaCfgLeaf()
            : base(LeafAddresses.TbaCfg, 60)
        {
        }

        public TbaCfgLeaf(TbaSource tbaSource, byte testBusSelect, uint windowSize, TrigType trigType, ushort trigLocation, DspTriggerCfg dspTriggerCfg, DspTriggerDescriptor[] dspTriggerDescriptor, PcsCfg pcsCfg)
            : base(LeafAddresses.TbaCfg, 60)
        {
            Init(tbaSource,testBusSelect, windowSize, trigType, trigLocation, dspTriggerCfg, dspTriggerDescriptor, pcsCfg);
        }

        /// <summary>
        /// Layout is source, test bus select, a 4-byte window size, trig type and a 2-byte trig
        /// location, then the DSP config, descriptor and PCS sections. With all three sections null
        /// the payload is 12 bytes; with all present and three descriptors it is 53 bytes: 9 fixed,
        /// 5 for DSP config, 1 count plus 3 × 12, and 2 for PCS.
        /// </summary>
        private void Init(TbaSource tbaSource, byte testBusSelect, uint windowSize, TrigType trigType, ushort trigLocation, DspTriggerCfg dspTriggerCfg, DspTriggerDescriptor[] dspTriggerDescriptor, PcsCfg pcsCfg)
        {
            List<byte> payload = new List<byte>();
            payload.Add((byte)tbaSource);
            // Multi-byte values are reversed from BitConverter's host order, so on a little-endian
            // host they go out most significant byte first; for example, a window size of
            // 0x00000100 becomes 00 00 01 00.
            payload.Add(testBusSelect);
            //Use endian 
            payload.AddRange(BitConverter.GetBytes(windowSize).Reverse());
            payload.Add((byte)trigType);

            //Use endian 
            payload.AddRange(BitConverter.GetBytes(trigLocation).Reverse());
            if (dspTriggerCfg != null)
            {
                // Marker 1 means a 2-byte DecimationFactor, then TrigSrc and MaskIsAnd, follow;
                // marker 0 alone means there is no DSP config.
                payload.Add(1);
                //Use endian 
                payload.AddRange(BitConverter.GetBytes(dspTriggerCfg.DecimationFactor).Reverse());
                payload.Add(dspTriggerCfg.TrigSrc);
                payload.Add(dspTriggerCfg.MaskIsAnd);
            }
            else
            {
                payload.Add(0);
            }

            if (dspTriggerDescriptor != null)
            {
                // The count is stored in one byte, so more than 255 descriptors don't fit; each
                // descriptor adds 12 bytes: TrigStr as 2, Threshold as 4, Polarity as 2 and
                // ConsegTrig as 4.
                byte len = (byte)dspTriggerDescriptor.Length;
                payload.Add(len);
                for (int i = 0; i < len; i++)
                {
                    //Use endian 
                    payload.AddRange(BitConverter.GetBytes((ushort)dspTriggerDescriptor[i].TrigStr).Reverse());
                    //Use endian 
                    payload.AddRange(BitConverter.GetBytes(dspTriggerDescriptor[i].Threshold).Reverse());
                    //Use endian 
                    payload.AddRange(BitConverter.GetBytes(dspTriggerDescriptor[i].Polarity).Reverse());
                    //Use endian 
                    payload.AddRange(BitConverter.GetBytes(dspTriggerDescriptor[i].ConsegTrig).Reverse());
                }
            }
            else
            {
                // An absent array and an empty one both write a count of 0.
                payload.Add(0);
            }

            if (pcsCfg != null)
            {
                // Marker 1 is followed by the PcsTb byte; a 0 alone means there is no PCS config.
                payload.Add(1);
                payload.Add(pcsCfg.PcsTb);
            }
            else
            {
                payload.Add(0);
            }
            this.Data = payload.ToArray();
        }

        public TbaLoggingConfiguration Configuration
        {
            get
            {
                this.CheckIsValid();


                return ParseConfiguration();
            }
        }

        private bool IsValidMode(byte mode)
        {
            return mode == 0x00 || mode == 0x01 || mode == 0x02 || mode == 0x03;
        }

        /// <summary>
        /// Reads fields in the order Init writes them; each optional section is consumed only when
        /// its lead byte allows, so a skipped section leaves the reader at the next lead byte.
        /// </summary>
        private TbaLoggingConfiguration ParseConfiguration()
        {
            ByteReader reader = new ByteReader(this.Data);

            var tbaSource = (TbaSource)reader.ReadByte();
            var testBusSelect = reader.ReadByte();
            var windowSize = reader.ReadUInt32();
            var trigType = (TrigType)reader.ReadByte();
            var trigLocation = reader.ReadUInt16();
            DspTriggerCfg dspTriggerCfg = null;
            DspTriggerDescriptor[] dspTriggerDescriptor = null;
            PcsCfg pcsCfg = null;
            // Only marker 1 enables the DSP block; any other value is treated as absent.
            if (reader.ReadByte() == 1)
            {
                
                var df = reader.ReadUInt16();
                var trigSrc = reader.ReadByte();
                var maskIsAnd = reader.ReadByte();
                dspTriggerCfg = new DspTriggerCfg
                { 
                    DecimationFactor = df,
                    TrigSrc = trigSrc,
                    MaskIsAnd = maskIsAnd
                };
            }
            byte dspTriggerDescLen = reader.ReadByte();
            // Descriptors are rebuilt only for a count of 1 to 3; for any other count, including
            // 0, the array stays null and no descriptor bytes are read.
            if (dspTriggerDescLen >= 1 && dspTriggerDescLen <= 3)
            {
                List<DspTriggerDescriptor> dspTriggerDesc = new List<DspTriggerDescriptor>();
                for (int i = 0; i < dspTriggerDescLen; i++)
                {
                    TrigStr trigStr = (TrigStr)reader.ReadUInt16();
                    var th = reader.ReadUInt32();
                    var pol = reader.ReadUInt16();
                    var conseg = reader.ReadUInt32();
                    DspTriggerDescriptor desc = new DspTriggerDescriptor()
                    {
                        TrigStr = trigStr,
                        Threshold = th,
                        Polarity = pol,
                        ConsegTrig = conseg
                    };

                    dspTriggerDesc.Add(desc);
                }
                dspTriggerDescriptor = dspTriggerDesc.ToArray();
            }
            byte pcsCfgLength = reader.ReadByte();
            // The PCS byte is read only for a Link source with test bus select 25 and a lead byte
            // of 1; in every other case PcsCfg stays null.
            if (tbaSource == TbaSource.Link && testBusSelect == 25 && pcsCfgLength == 1)
            {
                var pcsTb = reader.ReadByte();
                pcsCfg = new PcsCfg
                {
                    PcsTb = pcsTb
                };
            }
            return new TbaLoggingConfiguration
            {
                TbaSource = tbaSource,
                TestBusSelect = testBusSelect,
                WindowSize = windowSize,
                TrigType = trigType,
                TrigLocation = trigLocation,
                DspTriggerCfg = dspTriggerCfg,
                DspTriggerDescriptor = dspTriggerDescriptor,
                PcsCfg = pcsCfg
            };
        }

        /// <summary>
        /// Passes each configuration field to the full constructor, so the returned leaf already
        /// holds the serialized payload; configuration must not be null.
        /// </summary>
        public static TbaCfgLeaf BuildPayload(TbaLoggingConfiguration configuration)
        {
            return new TbaCfgLeaf(
                configuration.TbaSource, 
                configuration.TestBusSelect, 
                configuration.WindowSize, 
                configuration.TrigType, 
                configuration.TrigLocation, 
                configuration.DspTriggerCfg, 
                configuration.DspTriggerDescriptor, 
                configuration.PcsCfg);
        }
    }

    /// <summary>
    /// Holds the optional DSP trigger section; Init writes DecimationFactor as 2 bytes, followed by
    /// TrigSrc and MaskIsAnd as single bytes.
    /// </summary>
    public class DspTriggerCfg
    {
        public ushort DecimationFactor { get; set; }
        public byte TrigSrc { get; set; }
        public byte MaskIsAnd { get; set; }
    }

    /// <summary>
    /// Holds one trigger descriptor, which is written as 12 bytes in property order.
    /// </summary>
    public class DspTriggerDescriptor
    {
        public TrigStr TrigStr { get; set; }
        public uint Threshold { get; set; }
        public ushort Polarity { get; set; }
        public uint ConsegTrig { get; set; }
    }

    /// <summary>
    /// Holds the optional PCS section, which carries one byte.
    /// </summary>
    public class PcsCfg
    {
        public byte PcsTb { get; set; }
    }
}
