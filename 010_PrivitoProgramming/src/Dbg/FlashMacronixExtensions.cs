/*
 * Defines SPI flash opcodes, status bits and erase sizes, plus DbgApi extensions that build each
 * flash command from three register writes. PrepareCommand writes the control register with the
 * start mask and the transfer length minus one in bits 4-5. StartCommand writes the opcode, held
 * in the top byte, OR'd with a parameter such as an address into the data-write register, and
 * StopCommand writes the end mask. Write enable, status write, erase and page program chain these
 * steps. The static _blockUnProtect flag makes the status-register clear in WriteEnable happen
 * once per process.
 */
using System;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Discovering;
using Privito.Discovering.Dbg;

namespace Privito.Programming.Dbg
{
    internal enum EpromSize : uint
    {
        SECTOR_SIZE = 0x1000,
        BLOCK_SIZE = 0x10000
    } // SIZE_TO_ERASE

    internal enum EpromCommand : uint
    {
        /// <summary>
        /// Each opcode sits in the top byte, so a 24-bit parameter can be OR'd into the low bytes
        /// of the same word.
        /// </summary>
        WREN = 0x06000000,
        WRDI = 0x04000000,
        RDID = 0x9F000000,
        RDSR = 0x05000000,
        WRSR = 0x01000000,
        READ = 0x03000000,
        FAST_READ = 0x0B000000,
        SE = 0x20000000,
        BE = 0xD8000000,
        CE = 0xC7000000,
        PP = 0x02000000,
        CP = 0xAD000000,
    }

    internal enum EpromRegStatus
    {
        /// <summary>
        /// Bit masks of the flash status byte, which ReadStatusReg returns in bits 24-31.
        /// </summary>
        WIP = 0x00000001,
        WEL = 0x00000002,
        BP0 = 0x00000004,
        BP1 = 0x00000008,
        BP2 = 0x00000010,
        BP3 = 0x00000020,
        QE = 0x00000040, /* Quad Enable */
        SRWD = 0x00000080,
    }

    internal static class FlashMacronixExtensions
    {
        private static uint START_MASK_DAN = 0x00000201; // Flash Reg Start, Size=1
        private static uint END_MASK_DAN = 0x00000301; // Flash Reg Stop, Size=1
        private static int SIZE_SHIFT_DAN = 4;
        /// <summary>
        /// Set after the first WriteEnable clears the status register; it then stays set for the
        /// process lifetime and is shared by all targets.
        /// </summary>
        private static bool _blockUnProtect = false;

        /// <summary>
        /// Returns transfer length minus one: WRSR 1 means opcode plus one status byte, and READ,
        /// PP, SE, RDSR and RDID 3 mean opcode plus three bytes. Opcodes not listed, such as CE,
        /// get 0 like WREN.
        /// </summary>
        private static uint GetSize(this EpromCommand command)
        {
            switch (command)
            {
                case EpromCommand.WREN:
                case EpromCommand.WRDI:
                    return 0;
                case EpromCommand.WRSR:
                    return 1;
                case EpromCommand.RDSR:
                case EpromCommand.PP:
                case EpromCommand.RDID:
                case EpromCommand.READ:
                case EpromCommand.SE:
                    return 3;
                default:
                    return 0; // illegal command
            }
        }

        public static void PrepareCommand(this DbgApi api, IChip target, EpromCommand command)
        {
            var mask = START_MASK_DAN;
            // Example: READ gives 3<<4 = 0x30, so the control register gets 0x201 | 0x30 = 0x231.
            var size = (int)(command.GetSize() << SIZE_SHIFT_DAN);
            api.WriteReg<EepromControlReg>(target, mask | (uint)size);
        }

        public static void StartCommand(this DbgApi api, IChip target, EpromCommand command, uint parameter = 0)
        {
            // A parameter with bits in the top byte would merge into the opcode, so addresses must
            // stay below 0x1000000.
            api.WriteReg<EepromDataWriteReg>(target, (uint)command | parameter);
        }

        public static void StopCommand(this DbgApi api, IChip target)
        {
            var mask = END_MASK_DAN;
            api.WriteReg<EepromControlReg>(target, mask);
        }

        public static void WriteDisable(this DbgApi api, IChip target)
        {
            api.PrepareCommand(target, EpromCommand.WRDI);
            api.StartCommand(target, EpromCommand.WRDI);
            api.StopCommand(target);
        }

        public static void WriteEnable(this DbgApi api, IChip target)
        {
            api.PrepareCommand(target, EpromCommand.WREN);
            api.StartCommand(target, EpromCommand.WREN);
            api.StopCommand(target);
            // First call only: writes 0 to the status register, clearing every bit listed in
            // EpromRegStatus including BP0-BP3, then sends WREN again.
            if (_blockUnProtect == false)
            {
                api.WriteAndVerifyStatusReg(target, 0);
                api.PrepareCommand(target, EpromCommand.WREN);
                api.StartCommand(target, EpromCommand.WREN);
                api.StopCommand(target);
                _blockUnProtect = true;
            }
        }

        public static void WriteAndVerifyStatusReg(this DbgApi api, IChip target, uint valueToWrite)
        {
            for (var i = 0; i < 3; i++)
            {
                api.PrepareCommand(target, EpromCommand.WRSR);
                // Shifting by 16 puts the byte right after the opcode: value 0x02 gives the data
                // word 0x01020000. The read-back compares bits 24-31 of the RDSR result.
                api.StartCommand(target, EpromCommand.WRSR, valueToWrite << 16);
                api.StopCommand(target);

                if ((api.ReadStatusReg(target) >> 24) == valueToWrite)
                {
                    return;
                }

                // Three attempts in all; only the third mismatch throws.
                if (i >= 2) // last try failed
                {
                    throw new Exception("WriteAndVerifyStatusReg failed");
                }
            }
        }

        private static uint ReadStatusReg(this DbgApi api, IChip target)
        {
            api.PrepareCommand(target, EpromCommand.RDSR);
            api.StartCommand(target, EpromCommand.RDSR);
            // The status byte arrives in the top byte of the read word, which callers shift down
            // by 24.
            var value = api.ReadReg<EepromDataReadReg>(target);
            api.StopCommand(target);
            return value.Value;
        }

        public static void EraseFull(this DbgApi api, IChip target)
        {
            api.PrepareCommand(target, EpromCommand.CE);
            api.StartCommand(target, EpromCommand.CE);
            api.StopCommand(target);
        }

        public static void InitWriteSize(this DbgApi api, IChip target)
        {
            var size = 4; // for fast burn

            // size field in Control reg is size-1
            var value = 0;
            // Starting from 0 leaves only the size field, so (4-1)<<4 = 0x30 is written with no
            // start or stop bits set.
            value = (int)((uint)value & 0xFFFFFFCF | (uint)(size - 1) << 4);
            api.WriteReg<EepromControlReg>(target, (uint)value);
        }

        // Start Write Eeprom

        public static void StartWriteEprom(this DbgApi api, IChip target, uint startAddress)
        {
            // On the first call, enabling writes also clears the status register; PP then opens
            // the page program, and the caller supplies the data and StopCommand.
            api.WriteEnable(target);
            api.PrepareCommand(target, EpromCommand.PP);
            api.StartCommand(target, EpromCommand.PP, startAddress);
        }
    }
}
