/*
 * Requests I2C address data with a three-byte zero payload and decodes six four-byte fields from
 * the 27-byte response. The first three response bytes are skipped. Each property reads four bytes
 * at offset 3, 7, 11, 15, 19 or 23, so the last field ends exactly at byte 27.
 */
using System.Linq;
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class ReadI2cAddrCommand : APhyAppCommand
    {
        public ReadI2cAddrCommand()
            : base(HostCmdEnum.READ_I2C_ADDR, 27)
        {
            // The request payload is three zero bytes.
            Parameter = new byte[3] { 0, 0, 0 };
        }

        protected override bool IsDynamicSize => true;

        public uint I2CLogicalAddress
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(3).Take(4).ToArray());
            }
        }

        public uint I2CPhysicalAddress
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(7).Take(4).ToArray());
            }
        }

        public uint I2CMultiCastAddress
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(11).Take(4).ToArray());
            }
        }

        public uint I2CConfigAddress
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(15).Take(4).ToArray());
            }
        }

        public uint CfgPhyI2cAddress
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(19).Take(4).ToArray());
            }
        }

        public uint? WatchDogTimeout
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data.Skip(23).Take(4).ToArray());
            }
        }


    }
}
