/*
 * Sends the chosen BankType as a single Data byte; any bank other than A, B, C or D throws
 * ArgumentException before Data is set.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SelectedImageLeaf : Leaf
    {
        public SelectedImageLeaf(BankType bank)
            : base((LeafAddress)LeafAddresses.SelectedImage)
        {
            Data = GetData(bank);
        }

        private static byte[] GetData(BankType bank)
        {
            ValidateBank(bank);
            return new byte[] { (byte)bank };
        }

        private static void ValidateBank(BankType bank)
        {
            if (bank != BankType.A && bank != BankType.B && bank != BankType.C && bank != BankType.D)
                throw new ArgumentException("Invalid BankType: " + bank);
        }
    }
}
