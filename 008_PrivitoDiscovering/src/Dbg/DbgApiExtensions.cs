using System;

using Privito.Abstractions;
using Privito.Communication.Dbg;
using Privito.Discovering.APhy;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Discovering.Dbg
{
    /// <summary>
    /// Provides extension methods for <see cref="DbgApi"/>.
    /// </summary>
    public static class DbgApiExtensions
    {
        /// <inheritdoc cref="ReadReg(DbgApi, uint, bool)"/>
        public static T ReadReg<T>(this DbgApi api, bool retry = false) where T : Reg, new()
        {
            // Passing a null chip builds the register at its unqualified address, for callers that
            // have no target chip.
            var reg = RegDefs.CreateReg<T>(null);
            reg.Value = api.ReadReg((uint)reg.Address, retry);
            return reg;
        }

        /// <inheritdoc cref="ReadReg(DbgApi, uint, bool)"/>
        public static T ReadReg<T>(this DbgApi api, IChip target, bool retry = false) where T : Reg, new()
        {
            var reg = RegDefs.CreateReg<T>(target);
            reg.Value = api.ReadReg((uint)reg.Address, retry);
            return reg;
        }

        private static uint ReadReg(this DbgApi api, uint address, bool retry = false)
        {
            try
            {
                // The retry helper gets RetryCount + 1 attempts, so RetryCount counts only the
                // retries after the first try; with RetryCount 2 there are up to 3 reads.
                return retry ?
                    api.ExecuteWithRetry(() => api.ReadReg(address), DiscoveringOptions.RetryCount + 1, DiscoveringOptions.RetryDelay) :
                    api.ReadReg(address);
            }
            catch (Exception e)
            {
                // Every failure, retried or not, is wrapped so the message carries the address as
                // eight hex digits, such as 0000A010 for 0xA010.
                throw new Exception($"Failed to read register {address:X8}.", e);
            }
        }

        /// <inheritdoc cref="WriteReg(DbgApi, uint, uint, bool)"/>
        public static void WriteReg<T>(this DbgApi api, IChip target, uint value, bool retry = false) where T : Reg, new()
        {
            var reg = RegDefs.CreateReg<T>(target);
            api.WriteReg((uint)reg.Address, value, retry);
        }

        private static void WriteReg(this DbgApi api, uint address, uint value, bool retry = false)
        {
            try
            {
                if (retry)
                {
                    api.ExecuteWithRetry(() =>
                    {
                        api.WriteReg(address, value);
                    }, DiscoveringOptions.RetryCount + 1, DiscoveringOptions.RetryDelay);
                }
                else
                {
                    api.WriteReg(address, value);
                }
            }
            catch (Exception e)
            {
                // Write failures are wrapped the same way as reads, keeping the underlying
                // exception as the inner exception.
                throw new Exception($"Failed to write register {address:X8}.", e);
            }
        }

        /// <summary>
        /// Reads the chip's EFUSE.
        /// </summary>
        /// <param name="api">The API.</param>
        /// <param name="target">The target chip.</param>
        /// <param name="retry">
        /// Whether to retry the register read on failure.
        /// </param>
        public static ChipType GetChipType(this DbgApi api, IChip target, bool retry = false)
        {
            // Aphy families and families without chip codes get the family default with no bus
            // access, so this path never touches the debug link.
            if (target.Family.In(ChipFamily.Aphy) || !target.Family.HasChipCodes())
            {
                return target.Family.DefaultChipType();
            }
            return ReadReg<EfuseReg>(api, target, retry).ParseChipTypeWithEmptyEfuseSpecialCase(target.Family);
        }

        /// <summary>
        /// Reads the chip's firmware info.
        /// </summary>
        /// <param name="api">The API.</param>
        /// <param name="target">The target chip.</param>
        /// <param name="retry">
        /// Whether to retry the register read on failure.
        /// </param>
        public static FirmwareInfo GetFirmwareInfo(this DbgApi api, IChip target, bool retry = false)
        {
            return ReadReg<FirmwareInfoReg>(api, target, retry).Firmware;
        }

        /// <summary>
        /// Reads the chip's flash size.
        /// </summary>
        /// <param name="api">The API.</param>
        /// <param name="target">The target chip.</param>
        public static uint ReadFlashSize(this DbgApi api, IChip target)
        {
            // This read has no retry option, so a single link failure surfaces at once as the
            // wrapped exception.
            return ReadReg<ConfigBusReg>(api, target).EpromSize;
        }

        /// <summary>
        /// Reads the chip's memory type.
        /// </summary>
        /// <param name="api">The API.</param>
        /// <param name="target">The target chip.</param>
        public static string GetMemoryType(this DbgApi api, IChip target)
        {
            return ReadReg<ConfigBusReg>(api, target).EpromType.ToString();
        }
    }
}
