/*
 * An ACMP chip address made of a logical byte and a physical byte. Two instances are equal, and
 * hash alike, when both bytes match, whatever their reference.
 */
namespace Privito.Discovering
{
    public class AcmpNetworkAddress : NetworkAddress
    {
        public byte LogicalAddress { get; }
        public byte PhysicalAddress { get; }

        public AcmpNetworkAddress(byte logical, byte physical)
        {
            LogicalAddress = logical;
            PhysicalAddress = physical;
        }

        public override bool Equals(object obj)
        {
            var address = obj as AcmpNetworkAddress;
            return address != null &&
                   address.LogicalAddress == LogicalAddress &&
                   address.PhysicalAddress == PhysicalAddress;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // A byte hashes to its own value, so logical 1 and physical 2 give (17*23+1)*23+2
                // = 9018.
                hash = hash * 23 + LogicalAddress.GetHashCode();
                hash = hash * 23 + PhysicalAddress.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            // Each byte is written as two uppercase hex digits, so logical 10 and physical 3 print
            // as "0A-03".
            return $"{LogicalAddress:X2}-{PhysicalAddress:X2}";
        }
    }
}
