/*
 * Names an A-PHY target as a process plus a device id. Equality and hashing use both values, so
 * the same process on two devices gives two different addresses.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering
{
    public class APhyNetworkAddress : NetworkAddress
    {
        /// <summary>
        /// These presets take their device id from the process's static device. FuSa instead uses
        /// device 0 explicitly.
        /// </summary>
        public static readonly APhyNetworkAddress VA7044 = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_va7044App);

        public static readonly APhyNetworkAddress VA7031_0 = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_va7031App0);

        public static readonly APhyNetworkAddress VA7031_1 = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_va7031App1);

        public static readonly APhyNetworkAddress VA7031_2 = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_va7031App2);

        public static readonly APhyNetworkAddress VA7031_3 = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_va7031App3);

        public static readonly APhyNetworkAddress FuSa = new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_aphyFusa, 0);

        public CyletraProcIdEnum Process { get; }

        public byte Device { get; }

        public APhyNetworkAddress(CyletraProcIdEnum process)
            : this(process, process.ToStaticDevice())
        {
        }

        public APhyNetworkAddress(CyletraProcIdEnum process, byte device)
        {
            Process = process;
            Device = device;
        }

        public override bool Equals(object obj)
        {
            APhyNetworkAddress address = obj as APhyNetworkAddress;
            return address != null && address.Process == Process && address.Device == Device;
        }

        /// <summary>
        /// Mixes the same two fields that Equals compares, so addresses that are equal also hash
        /// equally.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked((((17 * 23) + Process.GetHashCode()) * 23) + Device.GetHashCode());
        }

        /// <summary>
        /// Keeps the device and swaps the process for the FuSa process.
        /// </summary>
        public APhyNetworkAddress ToFuSaAddress()
        {
            return new APhyNetworkAddress(CyletraProcIdEnum.CyletraProcId_aphyFusa, Device);
        }

        /// <summary>
        /// The FuSa preset, for example, prints as "CyletraProcId_aphyFusa:0".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}", Process, Device);
        }
    }
}
