/*
 * Supplies register definitions, the address and named bit fields a Reg needs, in two ways. Named
 * static properties build a definition from a fixed address on first read and keep it in a
 * name-keyed dictionary under a lock. CreateReg instead instantiates a Reg subclass and, unless it
 * already has a definition, resolves one from the class's RegDefinition attributes for a chip
 * family, side and case, adding one field for each property marked with RegFieldDefinition. These
 * results are cached per type, family, side and case. The register classes below carry those
 * attributes and turn raw values into fields or speeds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    public static class RegDefs
    {
        /// <summary>
        /// Keyed by name, not address, so names that share an address still get separate
        /// definitions: REG_AYALON_TX_EEPROM_DATA_WRITE and REG_DAN_TX_EEPROM_DATA_WRITE both use
        /// 0x80000058. It is guarded by a lock, while the attribute path uses the concurrent
        /// _defCache.
        /// </summary>
        private static Dictionary<string, RegDefinition> _defs = new Dictionary<string, RegDefinition>();
        private static ConcurrentDictionary<(Type, ChipFamily, ChipSide, byte Case), RegDefinition> _defCache = new ConcurrentDictionary<(Type, ChipFamily, ChipSide, byte), RegDefinition>();

        /// <summary>
        /// Each read of these properties calls Get, which returns the instance created on the first
        /// read of that name.
        /// </summary>
        public static RegDefinition REG_AYALON_DEVICE_DESCRIPTION => Get(0x3FFE0364, nameof(REG_AYALON_DEVICE_DESCRIPTION));

        public static RegDefinition REG_AYALON_TX_TMDS_SPEED => Get(0x8000010C, nameof(REG_AYALON_TX_TMDS_SPEED));

        public static RegDefinition REG_AYALON_RX_TMDS_SPEED => Get(0x80000084, nameof(REG_AYALON_RX_TMDS_SPEED));

        public static RegDefinition REG_AYALON_TX_MAE_AB => Get(0x8100000C, nameof(REG_AYALON_TX_MAE_AB));

        public static RegDefinition REG_AYALON_TX_MAE_CD => Get(0x81000014, nameof(REG_AYALON_TX_MAE_CD));

        public static RegDefinition REG_AYALON_TX_MAXERROR_AB => Get(0x81000008, nameof(REG_AYALON_TX_MAXERROR_AB));

        public static RegDefinition REG_AYALON_TX_MAXERROR_CD => Get(0x81000010, nameof(REG_AYALON_TX_MAXERROR_CD));

        public static RegDefinition REG_AYALON_RX_MAE_MAXERROR_A => Get(0x8100012C, nameof(REG_AYALON_RX_MAE_MAXERROR_A));

        public static RegDefinition REG_AYALON_RX_MAE_MAXERROR_B => Get(0x81000130, nameof(REG_AYALON_RX_MAE_MAXERROR_B));

        public static RegDefinition REG_AYALON_RX_MAE_MAXERROR_C => Get(0x81000134, nameof(REG_AYALON_RX_MAE_MAXERROR_C));

        public static RegDefinition REG_AYALON_RX_MAE_MAXERROR_D => Get(0x81000138, nameof(REG_AYALON_RX_MAE_MAXERROR_D));
		
        public static RegDefinition REG_AYALON_TX_EEPROM_STATUS => Get(0x80000054, nameof(REG_AYALON_TX_EEPROM_STATUS));

        public static RegDefinition REG_AYALON_RX_EEPROM_STATUS => Get(0x80000048, nameof(REG_AYALON_RX_EEPROM_STATUS));

        public static RegDefinition REG_AYALON_TX_EEPROM_DATA_WRITE => Get(0x80000058, nameof(REG_AYALON_TX_EEPROM_DATA_WRITE));

        public static RegDefinition REG_AYALON_RX_EEPROM_DATA_WRITE => Get(0x8000004C, nameof(REG_AYALON_RX_EEPROM_DATA_WRITE));

        public static RegDefinition REG_AYALON_TX_EEPROM_DATA_READ => Get(0x8000005C, nameof(REG_AYALON_TX_EEPROM_DATA_READ));

        public static RegDefinition REG_AYALON_RX_EEPROM_DATA_READ => Get(0x80000050, nameof(REG_AYALON_RX_EEPROM_DATA_READ));

        public static RegDefinition REG_AYALON_RESET0 => Get(0xFF000010, nameof(REG_AYALON_RESET0));

        public static RegDefinition REG_AYALON_RESET1 => Get(0xFF000008, nameof(REG_AYALON_RESET1));

        public static RegDefinition REG_AYALON_RESET2 => Get(0xFF000004, nameof(REG_AYALON_RESET2));

        public static RegDefinition REG_AYALON_RESET3 => Get(0xFF000000, nameof(REG_AYALON_RESET3));

        public static RegDefinition REG_DAN_RESET => Get(0xB0000010, nameof(REG_DAN_RESET));

        public static RegDefinition REG_DAN_RESET0 => Get(0xB0000000, nameof(REG_DAN_RESET0));

        public static RegDefinition REG_DAN_RESET1 => Get(0xB0000004, nameof(REG_DAN_RESET1));

        public static RegDefinition REG_DAN_RESET2 => Get(0xB0000014, nameof(REG_DAN_RESET2));

        public static RegDefinition REG_DAN_RESET3 => Get(0x80000108, nameof(REG_DAN_RESET3));

        public static RegDefinition REG_DAN_TX_EEPROM_DATA_WRITE => Get(0x80000058, nameof(REG_DAN_TX_EEPROM_DATA_WRITE));

        public static RegDefinition REG_DAN_RX_EEPROM_DATA_WRITE => Get(0x8000004C, nameof(REG_DAN_RX_EEPROM_DATA_WRITE));

        public static RegDefinition REG_DAN_TX_EEPROM_DATA_READ => Get(0x8000005C, nameof(REG_DAN_TX_EEPROM_DATA_READ));

        public static RegDefinition REG_DAN_RX_EEPROM_DATA_READ => Get(0x80000050, nameof(REG_DAN_RX_EEPROM_DATA_READ));

        public static RegDefinition REG_DAN_TX_TMDS_SPEED => Get(0x80000138, nameof(REG_DAN_TX_TMDS_SPEED));

        public static RegDefinition REG_DAN_RX_TMDS_SPEED => Get(0x800000F8, nameof(REG_DAN_RX_TMDS_SPEED));

        public static RegDefinition REG_DAN_TX_MSE_MAXERROR_A => Get(0x81000210, nameof(REG_DAN_TX_MSE_MAXERROR_A));

        public static RegDefinition REG_DAN_TX_MSE_MAXERROR_B => Get(0x81000214, nameof(REG_DAN_TX_MSE_MAXERROR_B));

        public static RegDefinition REG_DAN_TX_MSE_MAXERROR_C => Get(0x81000218, nameof(REG_DAN_TX_MSE_MAXERROR_C));

        public static RegDefinition REG_DAN_TX_MSE_MAXERROR_D => Get(0x8100021C, nameof(REG_DAN_TX_MSE_MAXERROR_D));

        public static RegDefinition REG_DAN_RX_MSE_A => Get(0x8100012C, nameof(REG_DAN_RX_MSE_A));

        public static RegDefinition REG_DAN_RX_MSE_B => Get(0x81000130, nameof(REG_DAN_RX_MSE_B));

        public static RegDefinition REG_DAN_RX_MSE_C => Get(0x81000134, nameof(REG_DAN_RX_MSE_C));

        public static RegDefinition REG_DAN_RX_MSE_D => Get(0x81000138, nameof(REG_DAN_RX_MSE_D));

        public static RegDefinition REG_VS3K_TX_TMDS_SPEED => Get(0x9008169C, nameof(REG_VS3K_TX_TMDS_SPEED));

        public static RegDefinition REG_VS3K_RX_TMDS_SPEED => Get(0x9009FA4C, nameof(REG_VS3K_RX_TMDS_SPEED));

        public static RegDefinition REG_VS3K_CRC_ERR_COUNT => Get(0x90030404, nameof(REG_VS3K_CRC_ERR_COUNT));

        public static RegDefinition REG_VS3K_RX_PTYPE_00_PACKETS_REG => Get(0x9003041C, nameof(REG_VS3K_RX_PTYPE_00_PACKETS_REG));

        public static RegDefinition REG_VS3K_MSE_A => Get(0x90030D3C, nameof(REG_VS3K_MSE_A));

        public static RegDefinition REG_VS3K_MSE_B => Get(0x9003193C, nameof(REG_VS3K_MSE_B));

        public static RegDefinition REG_VS3K_MSE_C => Get(0x9003253C, nameof(REG_VS3K_MSE_C));

        public static RegDefinition REG_VS3K_MSE_D => Get(0x9003313C, nameof(REG_VS3K_MSE_D));

        public static RegDefinition REG_VS3K_MSE_WINDOW_A => Get(0x90030D14, nameof(REG_VS3K_MSE_WINDOW_A));

        public static RegDefinition REG_VS3K_MSE_WINDOW_B => Get(0x90031914, nameof(REG_VS3K_MSE_WINDOW_B));

        public static RegDefinition REG_VS3K_MSE_WINDOW_C => Get(0x90032514, nameof(REG_VS3K_MSE_WINDOW_C));

        public static RegDefinition REG_VS3K_MSE_WINDOW_D => Get(0x90033114, nameof(REG_VS3K_MSE_WINDOW_D));

        /// <summary>
        /// With no fields the definition carries only a name and an address. The name here comes
        /// from the caller's nameof argument; CallerMemberName would supply the property name if it
        /// were left out.
        /// </summary>
        private static RegDefinition Get(uint address, [CallerMemberName] string name = null)
        {
            return Get(address, new string[0], new byte[0], new byte[0], name);
        }

        private static RegDefinition Get(uint address, string field1, byte offset1, byte length1, [CallerMemberName] string name = null)
        {
            return Get(address, new[] { field1 }, new[] { offset1 }, new[] { length1 }, name);
        }

        private static RegDefinition Get(uint address, string field1, byte offset1, byte length1, string field2, byte offset2, byte length2, [CallerMemberName] string name = null)
        {
            return Get(address, new[] { field1, field2 }, new[] { offset1, offset2 }, new[] { length1, length2 }, name);
        }

        private static RegDefinition Get(uint address, string field1, byte offset1, byte length1, string field2, byte offset2, byte length2, string field3, byte offset3, byte length3, [CallerMemberName] string name = null)
        {
            return Get(address, new[] { field1, field2, field3 }, new[] { offset1, offset2, offset3 }, new[] { length1, length2, length3 }, name);
        }

        /// <summary>
        /// The arrays are parallel: fields[i] goes with offsets[i] and lengths[i], so offsets and
        /// lengths must be at least as long as fields. Only the first call for a name builds
        /// anything; later calls with that name return the stored definition and ignore their own
        /// address and fields.
        /// </summary>
        private static RegDefinition Get(uint address, string[] fields, byte[] offsets, byte[] lengths, [CallerMemberName] string name = null)
        {
            // The lock makes the check-then-add step atomic, so concurrent first reads of one
            // property create a single definition.
            lock (_defs)
            {
                if (!_defs.ContainsKey(name))
                {
                    var registerDefinition = new RegDefinition(string.Empty, name, (RegAddress)address);

                    for (var index = 0; index < fields.Length; index++)
                    {
                        registerDefinition.Fields.Add(fields[index], offsets[index], lengths[index]);
                    }

                    _defs.Add(name, registerDefinition);
                }

                return _defs[name];
            }
        }

        public static TReg CreateReg<TReg>(IChip target) where TReg : Reg, new()
        {
            return CreateReg<TReg>(target, 0);
        }

        /// <summary>
        /// A null target becomes family 0 and side 0, which match only attributes whose own family
        /// and side are 0.
        /// </summary>
        public static TReg CreateReg<TReg>(IChip target, byte @case) where TReg : Reg, new()
        {
            return CreateReg<TReg>(target?.Family ?? 0, target?.Side ?? 0, @case);
        }

        /// <summary>
        /// Side 0 is passed as the wanted side, so only attributes whose side is 0 can match here.
        /// </summary>
        public static TReg CreateReg<TReg>(ChipFamily family) where TReg : Reg, new()
        {
            return CreateReg<TReg>(family, 0, 0);
        }

        /// <summary>
        /// A subclass whose constructor already sets Definition keeps it. Otherwise the resolved
        /// definition comes from the cache and is the same instance for every Reg created with this
        /// type, family, side and case.
        /// </summary>
        public static TReg CreateReg<TReg>(ChipFamily family, ChipSide side, byte @case) where TReg : Reg, new()
        {
            var reg = new TReg();

            if (reg.Definition == null)
            {
                reg.Definition = ResolveDefinition(typeof(TReg), family, side, @case);
            }

            return reg;
        }

        /// <summary>
        /// Attributes naming a specific family sort first, and within those, ones naming a specific
        /// side sort first. The first attribute whose family and side each match or are 0, and
        /// whose case matches exactly, wins. For example, TmdsSpeedReg asked for Dan and PortB
        /// picks its Dan PortB attribute ahead of any wildcard. A type with no matching attribute
        /// throws.
        /// </summary>
        private static RegDefinition ResolveDefinition(Type type, ChipFamily family, ChipSide side, byte @case)
        {
            if (_defCache.TryGetValue((type, family, side, @case), out RegDefinition existing))
            {
                return existing;
            }

            var regDefinitionAttribute = type.GetCustomAttributes(typeof(RegDefinitionAttribute), true)
               .Cast<RegDefinitionAttribute>()
               .OrderBy(x => x.Family == 0 ? 1 : 0)
               .ThenBy(x => x.Side == 0 ? 1 : 0)
               .FirstOrDefault(x => (x.Family == family || x.Family == 0) &&
                                    (x.Side == side || x.Side == 0) &&
                                     x.Case == @case);

            if (regDefinitionAttribute == null)
            {
                throw new Exception($"Could not resolve {nameof(RegDefinition)} for {type.FullName}.");
            }

            var registerDefinition = new RegDefinition(null, type.Name, regDefinitionAttribute.Address);

            // GetProperties includes public properties inherited from a base class, so fields
            // declared on Va7044StrapPinsBase or Va7031StrapPinsBase end up in each subclass's
            // definition. Properties without a matching field attribute are skipped.
            var properties = type.GetProperties();

            foreach (var propertyInfo in properties)
            {
                // Field attributes are filtered by family and side but not by case. If two
                // attributes on one property both match, SingleOrDefault throws.
                var fieldDefinitionAttribute = propertyInfo.GetCustomAttributes(typeof(RegFieldDefinitionAttribute), false)
                    .Cast<RegFieldDefinitionAttribute>()
	                .SingleOrDefault(x => (x.Family == family || x.Family == 0) && (x.Side == side || x.Side == 0));


                if (fieldDefinitionAttribute != null)
                {
                    // The field is keyed by the property name, which is what the getters and
                    // setters pass to FieldValue through nameof, so renaming a property keeps both
                    // in step.
                    registerDefinition.Fields.Add(propertyInfo.Name, fieldDefinitionAttribute.Offset, fieldDefinitionAttribute.Length);
                }
            }


            // Cache for future registers with same Family, Side, Case.
            _defCache.TryAdd((type, family, side, @case), registerDefinition);

            // If another thread cached this key first, TryAdd leaves that entry in place, and this
            // call still returns the instance it built itself.
            return registerDefinition;
        }
    }

    /// <summary>
    /// Two attributes give one Ayalon address per side; for any other family, resolution finds no
    /// attribute and throws.
    /// </summary>
    [RegDefinition(0x9000011C, ChipFamily.Ayalon, ChipSide.PortA)]
    [RegDefinition(0x9000007C, ChipFamily.Ayalon, ChipSide.PortB)]
    public class ResetCountReg : Reg
    {
        /// <summary>
        /// Reads the whole register value rather than a field, so it needs no field definition.
        /// </summary>
        public uint ResetCount => Value;
    }

    [RegDefinition(0x81000008, ChipFamily.Ayalon, ChipSide.PortA)]
    [RegDefinition(0x810000A4, ChipFamily.Ayalon, ChipSide.PortB)]
    public class ResetMaxError0 : Reg
    {
    }
    [RegDefinition(0x8100006C, ChipFamily.Ayalon, ChipSide.PortA)]
    [RegDefinition(0x81000244, ChipFamily.Ayalon, ChipSide.PortB)]
    public class ResetMaxError1 : Reg
    {
    }

    /// <summary>
    /// Uses the same address as ResetCountReg on Ayalon PortA. No side is given, so if the
    /// attribute leaves Side at 0, every Ayalon side resolves to this address.
    /// </summary>
    [RegDefinition(0x9000011C, ChipFamily.Ayalon)]
    public class ResetRetRateReg : Reg
    {
    }

    /// <summary>
    /// Only Dan PortA is declared, so creating this register for another family or side throws.
    /// </summary>
    [RegDefinition(0x81000048, ChipFamily.Dan, ChipSide.PortA)]
    public class ClearMaxErrorReg : Reg
    {
    }

    [RegDefinition(0x80000310, ChipFamily.Dan, ChipSide.PortB)]
    public class ClearRetRateReg : Reg
    {
    }

    [RegDefinition(0x80001000, ChipFamily.Vs3K)]
    public class SubProductTypeReg : Reg
    {
        /// <summary>
        /// The field is 8 bits wide starting at offset 16, matching the byte the getter casts to.
        /// </summary>
        [RegFieldDefinition(16, 8)]
        public byte SubCode => (byte)FieldValue(nameof(SubCode));
    }

    /// <summary>
    /// With one attribute per family and side, CreateReg with a chip picks the right address. The
    /// caller must still call the speed method that matches the chip's family, because none of
    /// these methods checks it.
    /// </summary>
    [RegDefinition(0x8000010C, ChipFamily.Ayalon, ChipSide.PortA)]
    [RegDefinition(0x80000084, ChipFamily.Ayalon, ChipSide.PortB)]
    [RegDefinition(0x80000138, ChipFamily.Dan, ChipSide.PortA)]
    [RegDefinition(0x800000F8, ChipFamily.Dan, ChipSide.PortB)]
    [RegDefinition(0x9008169C, ChipFamily.Vs3K, ChipSide.PortA)]
    [RegDefinition(0x9009FA4C, ChipFamily.Vs3K, ChipSide.PortB)]
    public class TmdsSpeedReg : Reg
    {
        /// <summary>
        /// PortA uses multiplier 250 unless the mode is B0; every other case uses 125. The low 23
        /// bits are multiplied in uint, which fits because 0x7fffff * 250 is below 2^32. The
        /// product is then divided by 2^9 on PortA or 2^21 otherwise as a double, and the cast
        /// truncates. Example: PortA, not B0, Value 1024 gives 1024 * 250 / 512 = 500. Example:
        /// PortB, Value 0x200000 gives 0x200000 * 125 / 2^21 = 125.
        /// </summary>
        public uint GetAyalonTmdsSpeed(ChipSide side, OperationMode mode)
        {
            uint multiplier = 125;

			if (side == ChipSide.PortA)
            {
                multiplier = 250;

				if (mode == OperationMode.B0)
                multiplier = 125;
            }

            var shiftCount = side == ChipSide.PortA ? 9 : 21;
            return (uint)((Value & 0x7fffff) * multiplier / Math.Pow(2, shiftCount));
        }

        /// <summary>
        /// PortA takes the upper 16 bits, multiplies by 5, then shifts right by 7; multiplication
        /// binds tighter than &gt;&gt;. Value 0x00800000 gives 128 * 5 &gt;&gt; 7 = 5. Other sides
        /// take the low 24 bits times 125, shifted right by 21, so 0x200000 gives 125.
        /// </summary>
        public uint GetDanTmdsSpeed(ChipSide side)
        {
	        return side == ChipSide.PortA
		        ? (Value >> 16) * 5 >> 7
		        : (Value & 0xffffff) * 125 >> 21;
        }

        /// <summary>
        /// PortA computes the low 16 bits * 50 / 2048, so 4096 gives 100; because divider is an int
        /// variable, the division runs in long before the cast. Other sides take the low 25 bits *
        /// 125 &gt;&gt; 21, so 0x200000 gives 125.
        /// </summary>
        public uint GetVs3kTmdsSpeed(ChipSide side)
        {
	        if (side == ChipSide.PortA)
	        {
		        var counter = Value & 0xFFFF;
		        var divider = 2048;
		        return (uint)(counter * 50 / divider);
			}
	        else
	        {
		        return (Value & 0x1FFFFFF) * 125 >> 21;
			}
        }
    }

    /// <summary>
    /// Holds a strap-pin field layout shared by the three subclasses, each of which adds its own
    /// address. The fields tile bits 0 to 14 without gaps or overlap, because each offset plus
    /// length equals the next offset: 0+3=3, 3+1=4, 4+1=5, 5+2=7, and so on up to 13+1=14.
    /// </summary>
    public abstract class Va7044StrapPinsBase : Reg
    {
        [RegFieldDefinition(0, 3)]
        public uint DeviceIndexOffset { get => FieldValue(nameof(DeviceIndexOffset)); set => FieldValue(value, nameof(DeviceIndexOffset)); }

        [RegFieldDefinition(3, 1)]
        public uint BootMode0 { get => FieldValue(nameof(BootMode0)); set => FieldValue(value, nameof(BootMode0)); }

        [RegFieldDefinition(4, 1)]
        public uint BootMode1 { get => FieldValue(nameof(BootMode1)); set => FieldValue(value, nameof(BootMode1)); }

        [RegFieldDefinition(5, 2)]
        public uint APhyGear_0 { get => FieldValue(nameof(APhyGear_0)); set => FieldValue(value, nameof(APhyGear_0)); }

        [RegFieldDefinition(7, 2)]
        public uint APhyGear_1 { get => FieldValue(nameof(APhyGear_1)); set => FieldValue(value, nameof(APhyGear_1)); }

        [RegFieldDefinition(9, 2)]
        public uint APhyGear_2 { get => FieldValue(nameof(APhyGear_2)); set => FieldValue(value, nameof(APhyGear_2)); }

        [RegFieldDefinition(11, 2)]
        public uint APhyGear_3 { get => FieldValue(nameof(APhyGear_3)); set => FieldValue(value, nameof(APhyGear_3)); }

        [RegFieldDefinition(13, 1)]
        public uint RetransmissionEnabled { get => FieldValue(nameof(RetransmissionEnabled)); set => FieldValue(value, nameof(RetransmissionEnabled)); }

        [RegFieldDefinition(14, 1)]
        public uint APhyCableType { get => FieldValue(nameof(APhyCableType)); set => FieldValue(value, nameof(APhyCableType)); }
    }

    /// <summary>
    /// The three subclasses differ only in address and name no family or side. This one shares
    /// 0x80000154 with Va7031ResetConfigurationBus, but the two resolve different field layouts.
    /// </summary>
    [RegDefinition(0x80000154)]
    public class Va7044ResetConfigurationBus : Va7044StrapPinsBase
    {
    }

    [RegDefinition(0x90040000)]
    public class Va7044ResetConfigurationBusOvd : Va7044StrapPinsBase
    {
    }

    [RegDefinition(0x90040004)]
    public class Va7044ResetConfigurationBusSel : Va7044StrapPinsBase
    {
    }

    /// <summary>
    /// Same pattern with a narrower layout: bit 0, bits 1–2 and bit 3.
    /// </summary>
    public abstract class Va7031StrapPinsBase : Reg
    {
        [RegFieldDefinition(0, 1)]
        public uint APhyCableType { get => FieldValue(nameof(APhyCableType)); set => FieldValue(value, nameof(APhyCableType)); }

        [RegFieldDefinition(1, 2)]
        public uint APhyGear { get => FieldValue(nameof(APhyGear)); set => FieldValue(value, nameof(APhyGear)); }

        [RegFieldDefinition(3, 1)]
        public uint BootFromEeprom { get => FieldValue(nameof(BootFromEeprom)); set => FieldValue(value, nameof(BootFromEeprom)); }
    }

    [RegDefinition(0x80000154)]
    public class Va7031ResetConfigurationBus : Va7031StrapPinsBase
    {
    }

    [RegDefinition(0x90010000)]
    public class Va7031ResetConfigurationBusOvd : Va7031StrapPinsBase
    {
    }

    [RegDefinition(0x90010004)]
    public class Va7031ResetConfigurationBusSel : Va7031StrapPinsBase
    {
    }

    [RegDefinition(0x80000F2C)]
    public class Va70xxSoftwareReg8 : Reg
    {
        /// <summary>
        /// The top 8 bits (offset 24, length 8) become an APhyLoadSource through an int cast, and
        /// the property is read-only.
        /// </summary>
        [RegFieldDefinition(24, 8)]
        public APhyLoadSource APhyLoadSource { get => (APhyLoadSource)(int)FieldValue(nameof(APhyLoadSource)); }
    }

    // Only for warmboot v1
    [RegDefinition(0x90000AA4, ChipFamily.Va7044)]
    [RegDefinition(0x90002010, ChipFamily.Va7031)]
    public class WarmResetEnableReg : Reg
    {
    }
}
