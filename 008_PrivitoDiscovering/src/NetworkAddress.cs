/*
 * Base for every address kind. It reports an addressing type from the runtime subclass and defines
 * == and != through the virtual Equals. Equals stays reference equality unless a subclass
 * overrides it.
 */
using Privito.Abstractions;

namespace Privito.Discovering
{
    public abstract class NetworkAddress
    {
        public AddressingType Type
        {
            get
            {
                if (this is DbgNetworkAddress) return AddressingType.DbgPort;
                if (this is Hif1NetworkAddress) return AddressingType.Hif1;
                if (this is VcpNetworkAddress) return AddressingType.Vcp;
                // Any other subclass, such as AcmpNetworkAddress, reports Undefined.
                return AddressingType.Undefined;
            }
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(NetworkAddress left, NetworkAddress right)
        {
            // The same reference, including both null, is equal, and exactly one null is unequal.
            // Otherwise the left operand's Equals decides.
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (left is null || right is null)
            {
                return false;
            }
            return left.Equals(right);
        }
        public static bool operator !=(NetworkAddress left, NetworkAddress right)
        {
            return !(left == right);
        }
    }
}
