/*
 * Writes data to 32-bit debug registers over the first port matching the port mask. The data comes
 * from one of three sources, tried in a fixed order: a binary image file with a start address, a
 * hex string with a start address, or '|'-separated "address:value" pairs from the variable
 * arguments. Every write goes through WriteDataBlock, which pads data to whole 4-byte words and
 * sends one register value. Progress goes to a single overwritten console line, and errors inside
 * the main try are printed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Utils;
using SystemCmd = System.Console;

namespace CydaLio
{
    public class DbgWriteFeature : Feature
    {
        #region Members
        
        /// <summary>
        /// One register write carries four bytes, so blocks and padding are sized to match.
        /// </summary>
        private const int DATA_BLOCK_SIZE = 4;

        #endregion

        #region Properties

        private uint? StartAddress { get; }

        private string BinaryFilePath { get; }

        private string HexData { get; }

        private string AddressValuePairs { get; }

        #endregion

        #region Construction

        /// <summary>
        /// .ctor
        /// </summary>
        public DbgWriteFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            StartAddress = CydaLioSettings.Current.StartAddress;
            BinaryFilePath = CydaLioSettings.Current.BinaryFilePath;
            HexData = CydaLioSettings.Current.HexData;
            AddressValuePairs = parameters[ParameterId.VariableArguments];
        }

        #endregion

        #region Overrides
        
        public override void Execute()
        {
            var progress = new Progress(OnProgressChanged);

            var portName = DeviceDetector.GetPortNamesByArgPrefix(PortMask, this).First();
            var api = CreateDbgApi(portName);

            SystemCmd.WriteLine(CommandName + " started...");
            try
            {
                // The file wins over hex data when both are set. Either one needs StartAddress;
                // otherwise the pair list is tried.
                if (!string.IsNullOrEmpty(BinaryFilePath) && StartAddress.HasValue)
                {
                    var blockList = ImageBinaryStorage.Load(BinaryFilePath).GetBlocks(DATA_BLOCK_SIZE);
                    var blockCounter = 1;
                    foreach (var block in blockList)
                    {
                        // Block addresses are offsets within the image and are added to the start
                        // address.
                        WriteDataBlock(api, StartAddress.Value + block.Address, block.Data);

                        progress.Report((int)((blockCounter / (double)blockList.Count()) * 100d));
                        blockCounter++;
                    }

                    progress.Report(100);
                }
                else if (!string.IsNullOrEmpty(HexData) && StartAddress.HasValue)
                {
                    byte[] sourceData = HexData.HexToBytes();
                    byte[] writeData = null;

                    // Hex data is zero-padded at the end to a whole number of words. For example,
                    // 6 bytes leave a remainder of 2 and become 8, written as two registers at
                    // StartAddress and StartAddress+4.
                    var reminder = sourceData.Length % DATA_BLOCK_SIZE;
                    if (reminder > 0)
                    {
                        writeData = new byte[sourceData.Length + (DATA_BLOCK_SIZE - reminder)];
                        Buffer.BlockCopy(sourceData, 0, writeData, 0, sourceData.Length);
                    }
                    else
                    {
                        writeData = sourceData;
                    }

                    var address = 0u;
                    // The buffer is reused; each pass overwrites all four bytes before the write.
                    var writeBuffer = new byte[DATA_BLOCK_SIZE];
                    var itemCounter = 1;
                    for (int i = 0; i < writeData.Length; i += DATA_BLOCK_SIZE)
                    {
                        Buffer.BlockCopy(writeData, i, writeBuffer, 0, DATA_BLOCK_SIZE);

                        address = StartAddress.Value + (uint)i;
                        WriteDataBlock(api, address, writeBuffer);

                        // writeData.Length is a multiple of four here, so the division gives the
                        // exact word count.
                        progress.Report((int)((itemCounter / (double)(writeData.Length / DATA_BLOCK_SIZE)) * 100d));
                        itemCounter++;
                    }

                    progress.Report(100);
                }
                else if (!string.IsNullOrEmpty(AddressValuePairs))
                {
                    var dataCollection = new Dictionary<uint, byte[]>();
                    foreach (var valuePair in AddressValuePairs.Split('|'))
                    {
                        if (!string.IsNullOrEmpty(valuePair))
                        {
                            // A pair without ':' has no values[1] and ends in the printed failure.
                            var values = valuePair.Trim().Split(':');
                            var source = values[0].HexToBytes();
                            var extendedAddress = new byte[4];
                            Buffer.BlockCopy(source, 0, extendedAddress, 4 - source.Length, source.Length);
                            var address = Packer.GetUInt32(extendedAddress, 0);

                            // A repeated address keeps its last value.
                            dataCollection[address] = values[1].HexToBytes();
                        }
                    }

                    var itemCounter = 1;
                    foreach (var data in dataCollection)
                    {
                        WriteDataBlock(api, data.Key, data.Value);

                        progress.Report((int)((itemCounter / (double)dataCollection.Count()) * 100d));
                        itemCounter++;
                    }

                    progress.Report(100);
                }
                else
                {
                    throw new NotImplementedException("Incorrect source data");
                }
            }
            catch (Exception ex)
            {
                SystemCmd.WriteLine(CommandName + " Failed. Reason: " + ExceptionFormatter.FormatShort(ex, false));
            }
        }

        private static void WriteDataBlock(DbgApi api, uint address, byte[] sourceData)
        {
            byte[] writeData = null;

            try
            {
                // Values are padded at the end, not the start, so "AB" becomes AB 00 00 00. Only
                // the first four bytes form the register value, so longer data writes just its
                // first word.
                var reminder = sourceData.Length % DATA_BLOCK_SIZE;
                if (reminder > 0)
                {
                    writeData = new byte[sourceData.Length + (DATA_BLOCK_SIZE - reminder)];
                    Buffer.BlockCopy(sourceData, 0, writeData, 0, sourceData.Length);
                }
                else
                {
                    writeData = sourceData;
                }

                api.WriteReg(address, Packer.GetUInt32(writeData, 0));
            }
            catch (Exception ex)
            {
                // The message carries the address and the padded bytes as they were sent.
                throw new Exception($"Write register failed. Address: 0x{address:X8}. Data: {BitConverter.ToString(writeData)}", ex);
            }
        }

        #endregion

        #region Progress event handling

        private void OnProgressChanged(int progress, string step = null)
        {
            // The carriage return overwrites the previous percentage on the same line.
            SystemCmd.Write($"\r{progress}%");
        }

        #endregion

    }
}
