/*
 * Reads and overrides the strap pins of VA7044 and VA7031 chips through their reset configuration
 * registers. Load reads the values in effect. LoadOverrides reads the override-value and
 * override-select register pair and reports a value only where its select is non-zero. Apply
 * builds a new value/select pair from the given data and writes both in one WriteRegs call. Load
 * and LoadOverrides set the same properties, so whichever ran last decides what they show. Every
 * register access goes through StrapPinsAccess.Try, which turns an exception into a logged warning
 * and a false result.
 */
using System;
using System.Linq;
using Privito.Communication.APhy;
using Privito.Discovering.Regs;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    /// <summary>
    /// VA7044 strap pins: boot mode, a gear per A-PHY port and the cable type. Load reads the
    /// values in effect (reset configuration bus); LoadOverrides reads only the overridden ones
    /// (override value where the select bit is set, null elsewhere); Apply writes overrides.
    /// </summary>
    public class Va7044StrapPinsConfig : Va70xxStrapPinsConfig
    {
        public Va7044StrapPinsConfig(Chip chip) : base(chip)
        {
        }

        public byte? BootMode { get; private set; }

        public override bool Load()
        {
            return StrapPinsAccess.Try(Chip, "read strap pins", () =>
            {
                var bus = RegApi.ReadReg<Va7044ResetConfigurationBus>(Chip);
                // The two boot-mode bits are joined into one number. For example, BootMode1 = 1
                // and BootMode0 = 0 give 2.
                BootMode = (byte)(bus.BootMode1 << 1 | bus.BootMode0);
                APhyGears = new[] { bus.APhyGear_0, bus.APhyGear_1, bus.APhyGear_2, bus.APhyGear_3 }.Select(x => (APhyLinkGearModeEnum?)x).ToArray();
                // Gears are listed by port, from 0 to 3. Values read here are never null, unlike
                // those from LoadOverrides.
                APhyCableType = (APhyCableTypeEnum)bus.APhyCableType;
            });
        }

        public override bool LoadOverrides()
        {
            return StrapPinsAccess.Try(Chip, "read strap pins overrides", () =>
            {
                var value = RegApi.ReadReg<Va7044ResetConfigurationBusOvd>(Chip);
                var select = RegApi.ReadReg<Va7044ResetConfigurationBusSel>(Chip);
                // Only the select of bit 0 is checked, and Apply always sets both select bits
                // together.
                BootMode = select.BootMode0 != 0 ? (byte?)(value.BootMode1 << 1 | value.BootMode0) : null;
                APhyGears = new[]
                {
                    select.APhyGear_0 != 0 ? (APhyLinkGearModeEnum?)value.APhyGear_0 : null,
                    select.APhyGear_1 != 0 ? (APhyLinkGearModeEnum?)value.APhyGear_1 : null,
                    select.APhyGear_2 != 0 ? (APhyLinkGearModeEnum?)value.APhyGear_2 : null,
                    select.APhyGear_3 != 0 ? (APhyLinkGearModeEnum?)value.APhyGear_3 : null,
                };
            });
        }

        /// <summary>
        /// Overrides the given values; a null value goes back to the hardware strap.
        /// </summary>
        public bool Apply(Va7044StrapPinsConfigData data)
        {
            return StrapPinsAccess.Try(Chip, "apply strap pins overrides", () =>
            {
                // The registers start out new, so any field not set below keeps select 0, and that
                // strap goes back to its hardware value.
                var value = new Va7044ResetConfigurationBusOvd();
                var select = new Va7044ResetConfigurationBusSel();
                if (data.BootMode.HasValue)
                {
                    value.BootMode0 = (uint)(data.BootMode.Value & 1);
                    // This splits the number back into bits. For example, BootMode 2 gives
                    // BootMode0 = 0 and BootMode1 = 1.
                    value.BootMode1 = (uint)(data.BootMode.Value >> 1 & 1);
                    select.BootMode0 = select.BootMode1 = 1;
                }
                // ElementAtOrDefault gives null past the end of Gears, so a shorter list leaves
                // the remaining ports without an override.
                Override(data.Gears.ElementAtOrDefault(0), x => value.APhyGear_0 = x, x => select.APhyGear_0 = x);
                Override(data.Gears.ElementAtOrDefault(1), x => value.APhyGear_1 = x, x => select.APhyGear_1 = x);
                Override(data.Gears.ElementAtOrDefault(2), x => value.APhyGear_2 = x, x => select.APhyGear_2 = x);
                Override(data.Gears.ElementAtOrDefault(3), x => value.APhyGear_3 = x, x => select.APhyGear_3 = x);
                RegApi.WriteRegs(Chip, new Privito.Regs.Reg[] { value, select });
            });
        }

        /// <summary>
        /// Used by both chips' Apply. A null gear leaves both the value and the select untouched.
        /// </summary>
        internal static void Override(APhyLinkGearModeEnum? gear, Action<uint> setValue, Action<uint> setSelect)
        {
            if (gear.HasValue)
            {
                setValue((uint)gear.Value);
                // The gear select is written as 3, while LoadOverrides treats any non-zero select
                // as overridden.
                setSelect(3);
            }
        }
    }

    /// <summary>
    /// VA7031 strap pins: the gear of its A-PHY port, the cable type and boot from EEPROM.
    /// </summary>
    public class Va7031StrapPinsConfig : Va70xxStrapPinsConfig
    {
        public Va7031StrapPinsConfig(Chip chip) : base(chip)
        {
        }

        public bool? BootFromEeprom { get; private set; }

        public override bool Load()
        {
            return StrapPinsAccess.Try(Chip, "read strap pins", () =>
            {
                var bus = RegApi.ReadReg<Va7031ResetConfigurationBus>(Chip);
                // The chip has a single A-PHY port, so the gear array holds one entry.
                APhyGears = new APhyLinkGearModeEnum?[] { (APhyLinkGearModeEnum)bus.APhyGear };
                APhyCableType = (APhyCableTypeEnum)bus.APhyCableType;
                BootFromEeprom = bus.BootFromEeprom != 0;
            });
        }

        public override bool LoadOverrides()
        {
            return StrapPinsAccess.Try(Chip, "read strap pins overrides", () =>
            {
                var value = RegApi.ReadReg<Va7031ResetConfigurationBusOvd>(Chip);
                var select = RegApi.ReadReg<Va7031ResetConfigurationBusSel>(Chip);
                APhyGears = new[] { select.APhyGear != 0 ? (APhyLinkGearModeEnum?)value.APhyGear : null };
                // This stays null when no override is selected, and is otherwise the override's
                // true or false.
                BootFromEeprom = select.BootFromEeprom != 0 ? value.BootFromEeprom != 0 : null;
            });
        }

        public bool Apply(Va7031StrapPinsConfigData data)
        {
            return StrapPinsAccess.Try(Chip, "apply strap pins overrides", () =>
            {
                var value = new Va7031ResetConfigurationBusOvd();
                var select = new Va7031ResetConfigurationBusSel();
                Va7044StrapPinsConfig.Override(data.Gear, x => value.APhyGear = x, x => select.APhyGear = x);
                if (data.BootFromEprom.HasValue)
                {
                    value.BootFromEeprom = data.BootFromEprom.Value ? 1u : 0u;
                    select.BootFromEeprom = 1;
                }
                RegApi.WriteRegs(Chip, new Privito.Regs.Reg[] { value, select });
            });
        }
    }

    /// <summary>
    /// Shared by both chip classes, so reading and applying strap pins report failures the same
    /// way.
    /// </summary>
    internal static class StrapPinsAccess
    {
        /// <summary>
        /// Runs the register access; a failure is logged and gives false.
        /// </summary>
        public static bool Try(Chip chip, string action, Action access)
        {
            try
            {
                access();
                return true;
            }
            catch (Exception ex)
            {
                // For example, a failed Load logs "Failed to read strap pins of <chip name>." in
                // the log of the chip's port.
                Logs.Get(chip.PortName).Warn($"Failed to {action} of {chip.FullName}.", ex);
                return false;
            }
        }
    }
}
