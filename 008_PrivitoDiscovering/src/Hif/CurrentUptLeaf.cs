/*
 * Two-byte leaf in which byte 0 says which UPT is in use and byte 1 holds its bank.
 */
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class CurrentUptLeaf : Leaf
    {
        public CurrentUptLeaf()
            : base(LeafAddresses.CurrentUpt, 2)
        {
        }

        public CurrentUptLeaf(UptInUse type, byte number)
            : base(LeafAddresses.CurrentUpt, 2)
        {
            Data = new byte[] { (byte)type, number };
        }

        public UptInUse Type
        {
            get
            {
                // 0x01 is Active and 0x02 is Backup; every other value counts as None.
                switch (Data[0])
                {
                    case 0x01: return UptInUse.Active;
                    case 0x02: return UptInUse.Backup;
                    default: return UptInUse.None;
                }
            }
        }

        public byte? BankNumber
        {
            get
            {
                // A bank is reported only while a UPT is in use, so Data {00, 05} gives null and
                // {02, 05} gives 5.
                if (Type == UptInUse.None)
                {
                    return null;
                }

                return Data[1];
            }
        }
    }
}
