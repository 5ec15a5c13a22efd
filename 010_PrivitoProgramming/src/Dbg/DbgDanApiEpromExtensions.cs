/*
 * Programs and verifies Dan-target EEPROM in blocks of at most 128 bytes using the command helpers
 * of FlashMacronixExtensions. Data is byte-reversed per 4-byte word into a DanEpromBuf, then
 * handed to FastBurn or FastVerify. Verification keeps one READ command open across calls and
 * restarts it only at 64 KiB boundaries or after a failure, tracked through the caller's firstTime
 * flag. Calls within a region must therefore come in contiguous address order. A failed verify
 * gets up to three tries, with a dummy HIF command and a possible chip reset between them.
 */
using System;
using System.Threading;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Communication.Utils;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Dbg;
using Privito.Discovering.Hif;

namespace Privito.Programming.Dbg
{
    public static class DbgDanApiEpromExtensions
    {
        private const uint ResetAllRegVal = 0x00000001;
        private const uint ResetAllButMipsUartEpromVal = 0x00018000;
        private const uint ResetAllButArbiterVal = 0x00000004;
        private const uint ResetAllVal = 0x00000000;
        private const uint ResetChipVal = 0x00014000;	//16384 * 5(0b101) = 81920 = 0x00014000
        private const uint ResetMask = 0xFFFFFFFF;

        public static void BurnEpromBlockDan(this DbgApi api, IChip target, uint startAddress, byte[] data)
        {
            // A fresh buffer per call, so Size starts at 0 and nothing carries over between
            // blocks.
            DanEpromBuf epromBuffer = new DanEpromBuf();
            api.StartWriteEprom(target, startAddress);
            // Data longer than 128 bytes throws from the buffer indexer after the PP command has
            // already been started.
            SetDataToTargetBufferDan(data, epromBuffer);
            StopWriteEprom(api, target, epromBuffer);
        }

        private static void SetDataToTargetBufferDan(byte[] data, DanEpromBuf epromBuffer)
        {
            // Reverses each group of four: 11 22 33 44 is stored as 44 33 22 11. A length that is
            // not a multiple of 4 reads past the end of data and throws.
            for (var i = 0; i < data.Length; i += 4) // turn over 4 bytes
            {
                epromBuffer[i] = data[i + 3];
                epromBuffer[i + 1] = data[i + 2];
                epromBuffer[i + 2] = data[i + 1];
                epromBuffer[i + 3] = data[i];
            }

            epromBuffer.Size = data.Length;
        }

        private static void StopWriteEprom(DbgApi api, IChip target, DanEpromBuf epromBuffer)
        {
            // An empty buffer skips FastBurn but still stops the command and disables writes.
            if (epromBuffer.Size > 0)
            {
                var data = new byte[epromBuffer.Size];
                Buffer.BlockCopy(epromBuffer.Data, 0, data, 0, epromBuffer.Size);
                api.FastBurn(data);
            }

            // The page program ends only with StopCommand; WRDI follows 5 ms later as its own
            // command.
            api.StopCommand(target);
            Thread.Sleep(5);
            api.WriteDisable(target);

            epromBuffer.Size = 0;
        }

        public static void VerifyEpromBlockDan(this DbgApi api, IChip target, uint startAddress, byte[] data, ref bool firstTime)
        {
            DanEpromBuf epromBuffer = new DanEpromBuf();
            ResetReadAddress(api, target, startAddress, epromBuffer, ref firstTime, startAddress);
            SetDataToTargetBufferDan(data, epromBuffer);
            // On success this clears Size and returns without StopCommand, leaving the READ open
            // for the next block.
            StopReadEprom(api, target, startAddress, epromBuffer, ref firstTime);
        }

        private static void ResetReadAddress(DbgApi api, IChip target, uint startAddr, DanEpromBuf epromBuf, ref bool firstTime, uint lastStartAddress = 0)
        {
            // Example: after the first call, blocks at 0x80 or 0x10080 keep the open READ, while a
            // block at 0x10000 closes it and starts a new READ there.
            if (!firstTime && (startAddr & 0xFFFF) != 0) // not start from a new block, don't change address just yet
            {
                return;
            }

            // The buffer is still empty here, so this only clears firstTime on the first call, or
            // issues StopCommand on later ones.
            StopReadEprom(api, target, lastStartAddress, epromBuf, ref firstTime);
            StartReadEpromDan(api, target, startAddr);
        }

        private static void StopReadEprom(DbgApi api, IChip target, uint lastStartReadAddr, DanEpromBuf epromBuf, ref bool firstTime)
        {
            int i;

            if (epromBuf.Size > 0)
            {
                // i counts attempts 1 to 3; only the third failure throws, and the first two run
                // recovery and restart the READ at this block's address.
                for (i = 1; i <= 3; i++) // Try 3 times if Verifying fails
                {
                    if (VerifyDan(api, epromBuf) == true) // Verify data according to the epromBuf
                    {
                        epromBuf.Size = 0; //cleanup for next use
                        return;
                    }
                    else
                    {
                        if (i == 3) // last try also failed
                        {
                            var errorMessage = string.Format("Quick Verifiyng Failed at address 0x{0:X8} numbytes:{1:D}.", lastStartReadAddr, epromBuf.Size);
                            Logs.Get(api.PortName).Warn(errorMessage);
                            throw new Exception(errorMessage);
                        }

                        // If verify fails - could be several reasons:
                        // 1. TARGET didn't reply fast enough
                        // 2. USB2UART didn't read fast enough
                        // 3. USB hung
                        // In order to overcome these problems, I decided to:
                        // * retry verification using slower method , maby API --> TARGET --> USB2UART --> USB is too much to ask...
                        // * reset USB bus
                        // * send another USB command, as it was noticed that it helps us get out of "USB Hung state"
                        // * resend command to TARGET
                        // * retry verification using fast method

                        var transport = new VcpDbgTransport(api.Transport);
                        // The dummy request goes out through a VCP wrapper around the debug
                        // transport; only an exception for which Contains<TransportException>()
                        // holds triggers ResetDan and a 2 s wait, and other errors are ignored.
                        var hif = new HifApi(transport);

                        try
                        {
                            var dad = new ChipInfo { Address = VcpNetworkAddress.Local };
                            hif.GetFirmwareInfo(dad); // Use dummy command
                        }
                        catch (Exception e)
                        {
                            if (e.Contains<TransportException>())
                            {
                                api.ResetDan(target); // USB system hung
                                Thread.Sleep(2000);
                            }
                        }

                        Logs.Get(api.PortName).Warn($"Warning: Try #{i}: Quick Verifiyng Failed at address 0x{lastStartReadAddr:X8} numbytes:{epromBuf.Size}.. Retrying...");
                        api.StopCommand(target); // Stop read command gets us out of HIF address in VCP commands in bootloader mode
                        StartReadEpromDan(api, target, lastStartReadAddr); // Restart read command.
                    }
                }
            }

            // The first call to reach here only consumes firstTime and skips StopCommand, since no
            // READ has been started yet.
            if (firstTime == true)
            {
                firstTime = false;
                return;
            }

            // Reached only with an empty buffer, when ResetReadAddress closes the previous
            // region's READ.
            api.StopCommand(target);
        }

        private static void StartReadEpromDan(DbgApi api, IChip target, uint startAddress)
        {
            // Any open command is closed before the new READ begins.
            api.StopCommand(target);
            api.PrepareCommand(target, EpromCommand.READ);
            api.StartCommand(target, EpromCommand.READ, startAddress);
        }

        private static bool VerifyDan(DbgApi api, DanEpromBuf epromBuf)
        {
            var data = new byte[epromBuf.Size];
            Buffer.BlockCopy(epromBuf.Data, 0, data, 0, epromBuf.Size);
            return api.FastVerify(data);
        }

        public static byte[] ReadEpromBlockDan(this DbgApi api, IChip target, uint startAddress, uint sizeToRead)
        {
            var now = startAddress;
            // until wraps for a range that runs past 0xFFFFFFFF; the loop then does not run and an
            // all-zero array is returned.
            var until = startAddress + sizeToRead;
            var i = 0;

            var epromBlock = new byte[sizeToRead];
            var wordSize = 4; //bytes
            var word = new byte[wordSize];

            api.PrepareCommand(target, EpromCommand.READ);
            api.StartCommand(target, EpromCommand.READ, now);

            while (now < until)
            {
                // Unlike the Ayalon read, words are unpacked little-endian; a sizeToRead that is
                // not a multiple of 4 makes the last BlockCopy throw.
                ByteUtils.Serialize_u32_le(api.ReadReg<EepromDataReadReg>(target).Value, word);
                Buffer.BlockCopy(word, 0, epromBlock, i, wordSize); // assumes epromBlock is a multiple of four bytes
                i += wordSize;
                now = startAddress + (uint)i;
            }

            api.StopCommand(target);
            return epromBlock;
        }

        public static void ResetDan(this DbgApi api, IChip target)
        {
            try
            {
                // Fixed order: ResetReg first, then Reset0 to Reset3, then Reset0 again with all
                // bits set. Unlike ResetAyalon, there is no retry and no wait afterwards.
                api.WriteReg<ResetReg>(target, ResetAllRegVal); // "arming" reset
                api.WriteReg<Reset0Reg>(target, ResetAllButMipsUartEpromVal);
                api.WriteReg<Reset1Reg>(target, ResetAllButArbiterVal);
                api.WriteReg<Reset2Reg>(target, ResetAllVal);
                api.WriteReg<Reset3Reg>(target, ResetChipVal);
                api.WriteReg<Reset0Reg>(target, ResetMask);
            }
            catch (Exception e)
            {
                // Any failure is logged at debug level and rethrown; registers already written
                // keep their new values.
                Logs.Get(api.Transport.PortName).Debug("Reset failed. Exception occurred:", e);
                throw;
            }
        }
    }
}
