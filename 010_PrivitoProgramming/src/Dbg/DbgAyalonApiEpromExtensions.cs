/*
 * Drives the EEPROM of Ayalon targets through debug registers: the control register holds the
 * transfer size and the START bit, the data-write register shifts out opcodes, addresses and
 * words, and the data-read register returns words. Every operation clears START with SpiCtrlDown,
 * writes the opcode and address, streams 4-byte big-endian words, then sets START again with
 * SpiCtrlUp. The control value, last size and flash size are static fields shared by all calls and
 * targets, so operations must not interleave. InitEprom must run before burning or reading, or
 * _eeprom_size stays 0 and 2-byte addresses are used.
 */
using System;
using System.Threading;
using Privito.Common;
using Privito.Communication.Dbg;
using Privito.Communication.Utils;
using Privito.Discovering;
using Privito.Discovering.Dbg;

namespace Privito.Programming.Dbg
{
    public static class DbgAyalonApiEpromExtensions
    {
        /// <summary>
        /// Transfer size last programmed by InitWriteSize; WriteData and ReadData compare against
        /// it to skip a redundant control write.
        /// </summary>
        private static int _lastSize;
        /// <summary>
        /// Shadow of the control register: every change is read-modify-write on this copy, then
        /// written whole to the hardware.
        /// </summary>
        private static uint _controlValue;
        /// <summary>
        /// Flash size read by InitEprom, choosing 2-byte or 3-byte addresses; it is 0 until
        /// InitEprom runs, which selects the 2-byte path.
        /// </summary>
        private static uint _eeprom_size;

        private const int DBG_WAIT_TIME_AFTER_RESET_MS = 1000;
        private const uint RESET_REG_VALUE_0 = 0x0001C000;
        private const uint RESET_REG_VALUE_1 = 0x00000004;
        private const uint RESET_REG_VALUE_2 = 0x00000001;
        private const uint RESET_REG_VALUE_3 = 0xFFFF7FFF;

        /// <summary>
        /// Sends a bare opcode as one complete transfer: START cleared, one byte written, START set
        /// again.
        /// </summary>
        private static void WriteSPICommand(this DbgApi api, IChip target, uint command)
        {
            SpiCtrlDown(api, target);
            WriteData(api, target, command, 1);
            SpiCtrlUp(api, target);
        }

        private static void SpiCtrlDown(DbgApi api, IChip target)
        {
            // Polls status bit 0 back to back with no delay or timeout, spinning for as long as
            // the busy bit reads 1.
            do
            {
                // Before changing Control register read status register,
                // if busy == 1, don't change the control register.
            } while (Busy(api, target) != 0);

            _controlValue = _controlValue & 0xFFFFFEFF; // START=0
            api.WriteReg<EepromControlReg>(target, _controlValue, false);
        }

        private static void SpiCtrlUp(DbgApi api, IChip target)
        {
            do
            {
                // Before changing Control register read status register,
                // if busy == 1, don't change the control register.
            } while (Busy(api, target) != 0);

            _controlValue = _controlValue | 0x100; // START=1
            api.WriteReg<EepromControlReg>(target, _controlValue, false);
        }

        private static void WriteData(DbgApi api, IChip target, uint data, int size)
        {
            if (size != _lastSize)
            {
                InitWriteSize(api, target, size);
            }

            api.WriteReg<EepromDataWriteReg>(target, data, false);
        }

        private static int Busy(DbgApi api, IChip target)
        {
            return (int)(api.ReadReg<EepromStatusReg>(target).Value & 1u);
        }

        private static void InitWriteSize(DbgApi api, IChip target, int size)
        {
            // Bits 4-5 hold size minus one, and the mask clears them first. Example: size 4 gives
            // (4-1)<<4 = 0x30, so 0x010B becomes 0x013B; size 1 leaves the field at 0.
            _controlValue = _controlValue & 0xFFFFFFCF | (uint)(size - 1) << 4;
            api.WriteReg<EepromControlReg>(target, _controlValue, false);
            _lastSize = size;
        }

        public static void EraseFullAyalon(this DbgApi api, IChip target)
        {
            // Write enable and chip erase go out as two separate transfers, after the control
            // register and flash size are set up.
            InitEprom(api, target);
            WriteSPICommand(api, target, (uint)EpromCommand.WREN);
            WriteSPICommand(api, target, (uint)EpromCommand.CE);
        }

        public static void BurnEpromBlockAyalon(this DbgApi api, IChip target, uint address, byte[] data)
        {
            // Opens one page-program transfer; START stays cleared until StopWriteData, so every
            // word below belongs to it.
            SetAddrWrite(api, target, address);
            var wordSize = 4;

            var dataArray = new byte[wordSize];
            // Each step packs four bytes big-endian, e.g. 11 22 33 44 becomes 0x11223344. A length
            // that is not a multiple of 4 makes BlockCopy throw on the last partial word.
            for (var i = 0; i < data.Length; i += wordSize)
            {
                Buffer.BlockCopy(data, i, dataArray, 0, wordSize);
                var epromData = ByteUtils.Deserialize_u32_be(dataArray);
                WriteData(api, target, epromData, wordSize);
            }

            StopWriteData(api, target);
        }

        public static void InitEprom(this DbgApi api, IChip target)
        {
            // START (bit 8) set and size field (bits 4-5) at 0, meaning 1-byte transfers.
            _controlValue = 0x010B;
            api.WriteReg<EepromControlReg>(target, _controlValue, false);
            SpiCtrlUp(api, target);
            _eeprom_size = api.ReadFlashSize(target);
        }

        private static void StopWriteData(DbgApi api, IChip target)
        {
            SpiCtrlUp(api, target);
            Thread.Sleep(5);
        }

        private static void SetAddrWrite(DbgApi api, IChip target, uint startAddr)
        {
            // Write enable is a transfer of its own; the program transfer then opens with START
            // cleared and stays open for the data words.
            WriteSPICommand(api, target, (uint)EpromCommand.WREN);
            SpiCtrlDown(api, target);
            WriteData(api, target, (uint)EpromCommand.PP, 1);

            // Up to 64 KiB uses 2 address bytes, larger parts 3, with the address placed in the
            // upper bytes like the opcodes: 0x1234 becomes 0x12340000 (2 bytes) or 0x00123400 (3
            // bytes).
            if (_eeprom_size <= 65536/*0x10000*/)
            {
                WriteData(api, target, startAddr << 16, 2);
            }
            else /* (_eeprom_size > 65536), Large 128Mb Eeprom  */
            {
                WriteData(api, target, (startAddr << 8), 3);
            }
        }

        public static void VerifyEpromBlockAyalon(this DbgApi api, IChip target, uint address, byte[] data)
        {
            // Used in error message below.
            var addr = address;

            // Opens one READ transfer; each ReadData below returns the next 4 bytes without the
            // address being sent again.
            SetAddrRead(api, target, address);
            var wordSize = 4;

            var expectedArray = new byte[wordSize];
            for (var i = 0; i < data.Length; i += wordSize)
            {
                // Offset address
                addr = address + (uint)i;

                Buffer.BlockCopy(data, i, expectedArray, 0, wordSize);
                var expected = ByteUtils.Deserialize_u32_be(expectedArray);
                var actual = ReadData(api, target, wordSize);

                if (actual != expected)
                {
                    // The reported address is the word's own address: a block at 0x100 failing on
                    // its third word reports 0x00000108.
                    var errorMessage = $"Verify failed at address: 0x{addr:X8}  Expected: 0x{expected:X8}  Actual: 0x{actual:X8}";
                    Logs.Get(api.PortName).Warn(errorMessage);
                    throw new Exception(errorMessage);
                }
            }

            StopReadData(api, target);
        }

        private static void StopReadData(DbgApi api, IChip target)
        {
            SpiCtrlUp(api, target);
            Thread.Sleep(6);
        }

        private static void SetAddrRead(DbgApi api, IChip target, uint address)
        {
            // Resets the control shadow to the InitEprom value (START set, size 1) before opening
            // the read transfer.
            _controlValue = 0x010b;
            SpiCtrlDown(api, target);
            WriteData(api, target, (uint)EpromCommand.READ, 1);

            if (_eeprom_size <= 65536/*0x10000*/)
            {
                WriteData(api, target, address << 16, 2);
            }
            else
            {
                WriteData(api, target, address << 8, 3);
            }
        }

        private static uint ReadData(DbgApi api, IChip target, int size)
        {
            // Reads share the size field with writes, so a 4-byte read reprograms it only when the
            // previous transfer used another size.
            if (size != _lastSize)
            {
                InitWriteSize(api, target, size);
            }

            var rawValue = api.ReadReg<EepromDataReadReg>(target);
            return rawValue.Value;
        }

        // Read entire EPROM block @ startAddress
        public static void ReadEpromBlock(this DbgApi api, IChip target, uint startAddress, ref byte[] epromBlock)
        {
            var wordSize = 4; // bytes
            var word = new byte[wordSize];

            SetAddrRead(api, target, startAddress);

            // Fills the caller's array in place, so its length must be a multiple of 4; words are
            // unpacked big-endian, mirroring BurnEpromBlockAyalon.
            for (var i = 0; i < epromBlock.Length; i += 4)
            {
                ByteUtils.Serialize_u32_be(ReadData(api, target, wordSize), word);
                Buffer.BlockCopy(word, 0, epromBlock, i, wordSize);
            }

            StopReadData(api, target);
        }

        public static void ResetAyalon(this DbgApi api, IChip target)
        {
            try
            {
                // Only this first reset write is retried; the three writes below run only after it
                // succeeded.
                var resetSuccess = api.WriteResetRegister(target);
                if (resetSuccess)
                {
                    api.WriteReg<AyalonReset2Reg>(target, RESET_REG_VALUE_1, false);
                    api.WriteReg<AyalonReset0Reg>(target, RESET_REG_VALUE_2, false);
                    api.WriteReg<AyalonReset1Reg>(target, RESET_REG_VALUE_3, false);

                    Thread.Sleep(DBG_WAIT_TIME_AFTER_RESET_MS);
                }
                else
                {
                    throw new Exception("Reset failed");
                }
            }
            catch (Exception e)
            {
                // Also catches the "Reset failed" thrown above; every failure is logged at debug
                // level and rethrown unchanged.
                Logs.Get(api.Transport.PortName).Debug("Reset failed. Exception occurred:", e);
                throw;
            }
        }

        private static bool WriteResetRegister(this DbgApi api, IChip target)
        {
            // Up to five tries, each preceded by a 200 ms pause; any exception from the write
            // counts as a failed try, so about one second passes before false is returned.
            var maxAttempts = 5;
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    Thread.Sleep(200);
                    api.WriteReg<AyalonReset3Reg>(target, RESET_REG_VALUE_0, false);
                    return true;
                }
                catch (Exception)
                {
                    Logs.Get(api.Transport.PortName).Debug($"Failed {attempt} attempt to write reset register");
                }
            }

            return false;
        }
    }
}
