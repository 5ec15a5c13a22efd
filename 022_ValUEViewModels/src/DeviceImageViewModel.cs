using System;
using Privito.Abstractions;
using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// One bank of the chip's flash as a row of the programmer's device grid, in bank number order.
    /// </summary>
    public class DeviceImageViewModel : ViewModelBaseExtended, IComparable<DeviceImageViewModel>
    {
        public DeviceImageViewModel(Bank bank)
        {
            Bank = bank;
        }

        public Bank Bank { get; }

        public uint BankNumber => Bank.Number;

        public BankType BankType => Bank.Type;

        public bool IsEmpty => Bank.IsEmpty;

        public int CompareTo(DeviceImageViewModel other)
        {
            return Bank.Number.CompareTo(other.Bank.Number);
        }
    }
}
