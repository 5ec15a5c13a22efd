/*
 * Wraps a network address for display. None is a shared instance built on a VcpNetworkAddress of
 * 0, and any address equal to that one displays as "None".
 */
using Privito.Discovering;

namespace ValUE.ViewModels
{
   public class TargetAddress
   {
      private static readonly NetworkAddress EmptyAddress = new VcpNetworkAddress(0);

      public TargetAddress(NetworkAddress addr)
      {
         Address = addr;
      }

      public static TargetAddress None { get; } = new TargetAddress();

      public NetworkAddress Address { get; private set; }

      public string DisplayName => Address == EmptyAddress ? "None" : Address.ToString();

      private TargetAddress()
         : this(EmptyAddress)
      {
      }
   }
}
