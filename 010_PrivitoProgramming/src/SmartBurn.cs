/*
 * Removes blocks made entirely of 0xFF bytes from a burn list and logs how many bytes were
 * skipped. Burn and FastBurn in Hif1ProgrammingApi call it when UseSmartBurn is set.
 */
namespace Privito.Programming
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Privito.Common.Ihex;

    public static class SmartBurn
    {
        public static List<DataBlock> FilterBurnBlocks(List<DataBlock> blocks)
        {
            List<DataBlock> filteredBlocks = blocks.Where(block => !block.Data.All(b => b == 0xFF)).ToList();

            double percent = 100 * (blocks.Count - filteredBlocks.Count) / (double)blocks.Count;
            // Assumes every block has the first block's length. For example, 3 of 10 blocks of 128
            // bytes gives 30.00% and 384 bytes.
            long sizeFilteredBlocks = (blocks.Count - filteredBlocks.Count) * blocks.First().Length;
            if (sizeFilteredBlocks == 0)
            {
                Logs.Default.Info($"Smart Burn optimization has not given any result");
            }
            else
            {
                Logs.Default.Info($"Smart Burn optimization will skip {percent:F2}% of empty data ({sizeFilteredBlocks} bytes) during burn");
            }

            return filteredBlocks;
        }
    }
}
