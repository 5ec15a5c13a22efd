/*
 * Routes register reads and writes for a chip to whichever protocol API is available, so callers
 * use one set of methods regardless of transport. Each public method asks GetApi for an API
 * object, either the one fixed at construction or one chosen from the connection. It then switches
 * on that object's runtime type and throws for any type it has no case for. When the chip is a
 * VA7031 and DiscoveringOptions enables 16-bit ACMP addressing, ReadReg, ReadRegs, WriteReg and
 * WriteRegs divert to sized overloads with a 2-byte address and 4-byte value, which work only over
 * ACMP. Batch methods use a native batch call where one exists and otherwise loop over
 * single-register calls.
 */
using System;
using System.Linq;
using Privito.Leaves;
using Privito.Regs;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.APhy;
using Privito.Communication.Acmp;
using Privito.Communication.Hif1;
using Privito.Communication.Hif;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Regs.Protocol.Avc;
using Privito.Communication.APhyApp;
using Privito.Discovering.Acmp;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;

namespace Privito.Discovering.Regs
{
    public class RegApi
    {
        /// <summary>
        /// Exactly one of the two constructors runs, so exactly one of _connection and _api is
        /// non-null. A null argument throws ArgumentNullException.
        /// </summary>
        public RegApi(IPortConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        /// <summary>
        /// GetApi returns this api for every chip. The VA7031 diversion still applies, so a fixed
        /// api that is not ACMP then throws for such a chip.
        /// </summary>
        public RegApi(Api api)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
        }

        public TReg ReadReg<TReg>(IChip chip) where TReg : Reg, new()
        {
            // CreateReg supplies the register object for this chip, and its Address decides what
            // is read; only Value is filled in here.
            var reg = RegDefs.CreateReg<TReg>(chip);
            reg.Value = ReadReg(chip, (uint)reg.Address);
            return reg;
        }

        public uint ReadReg(IChip chip, uint address)
        {
            // With the option on, a VA7031 chip is read through the sized overload before any API
            // switch, and any API other than ACMP then throws there.
            if (chip.Family == ChipFamily.VA7031 &&
                DiscoveringOptions.AcmpVa7031Ip16BitsAddressModeEnabled == true)
            {
                return ReadReg(chip, address, 2, 4);
            }

            var api = GetApi(chip);
            // Type patterns are tested top to bottom, so the first case that the API object
            // matches handles the read.
            switch (api)
            {
                case DbgApi dbgApi:
                    return dbgApi.ReadReg(address);
                case Hif1Api hif1Api:
                    return hif1Api.ReadReg(chip, address, false);
                case HifApi hifApi:
                    return hifApi.ReadReg(chip, address);
                case AcmpApi acmpApi:
                    return acmpApi.ReadReg(chip, address);
                case APhyAppApi aphyAppApi:
                    // The A-PHY app API is addressed by the chip's network address rather than by
                    // the chip object.
                    return aphyAppApi.ReadReg(chip.Address, address);
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public uint ReadReg(IChip chip, uint address, byte addressSize, byte valueSize)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    // Casting chip.Address throws InvalidCastException if the chip's address is
                    // not an AcmpNetworkAddress.
                    byte logicalAddress = ((AcmpNetworkAddress)chip.Address).LogicalAddress;
                    // Keeps the last addressSize bytes of the converted address, so with
                    // addressSize 2 the first two of four bytes are skipped. The read then asks
                    // for valueSize bytes back.
                    var addressData = ByteConverter.GetBytes(address).Skip(4 - addressSize).ToArray();
                    var data = acmpApi.WriteReadI2cData(logicalAddress, addressData, valueSize);
                    data = ByteConverter.Align32(data, true);
                    return ByteConverter.ToUInt32(data);
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public Reg[] ReadRegs(IChip chip, uint[] addresses)
        {
            if (chip.Family == ChipFamily.VA7031 &&
                DiscoveringOptions.AcmpVa7031Ip16BitsAddressModeEnabled == true)
            {
                return ReadRegs(chip, addresses, 2, 4);
            }

            var api = GetApi(chip);
            switch (api)
            {
                case HifApi hifApi:
                    return hifApi.ReadRegs(chip, addresses);
                case AcmpApi acmpApi:
                    return acmpApi.ReadRegs(chip, addresses);
                default:
                    // The fallback reads one register at a time through ReadReg, which resolves
                    // the API again for each address. An empty address array gives an empty
                    // result.
                    var regs = new System.Collections.Generic.List<Reg>();
                    foreach (var address in addresses)
                    {
                        var value = ReadReg(chip, address);
                        regs.Add(new Reg(address, value));
                    }
                    return regs.ToArray();
            }
        }

        public Reg[] ReadRegs(IChip chip, uint[] addresses, byte addressSize, byte valueSize)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    byte logicalAddress = ((AcmpNetworkAddress)chip.Address).LogicalAddress;
                    var values = acmpApi.ReadI2cRegs(logicalAddress, addresses, addressSize, valueSize);
                    // Zip pairs addresses and values by position and stops at the shorter
                    // sequence, so fewer returned values give fewer Regs.
                    return addresses
                        .Zip(values, (address, value) => new Reg(address, value))
                        .ToArray();
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        /// <summary>
        /// There is no VA7031 diversion here: block reads go only through debug or HIF, and any
        /// other API throws.
        /// </summary>
        public byte[] ReadRegsData(IChip chip, uint address, uint length)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case DbgApi dbgApi:
                    return dbgApi.ReadRegsData(address, length);
                case HifApi hifApi:
                    return hifApi.ReadRegsData(chip, address, length);
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public void WriteReg(IChip chip, uint address, uint value)
        {
            if (chip.Family == ChipFamily.VA7031 &&
                DiscoveringOptions.AcmpVa7031Ip16BitsAddressModeEnabled == true)
            {
                WriteReg(chip, address, 2, value, 4);
                return;
            }

            var api = GetApi(chip);
            switch (api)
            {
                case DbgApi dbgApi:
                    dbgApi.WriteReg(address, value);
                    break;
                case Hif1Api hif1Api:
                    hif1Api.WriteReg(chip, address, value, false);
                    break;
                case HifApi hifApi:
                    // HIF is written through its batch call with a one-element array.
                    hifApi.WriteRegs(chip, new[] { new Reg(address, value) });
                    break;
                case AcmpApi acmpApi:
                    acmpApi.WriteReg(chip, address, value);
                    break;
                case APhyAppApi aphyAppApi:
                    aphyAppApi.WriteReg(chip.Address, address, value);
                    break;
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public void WriteReg(IChip chip, uint address, byte addressSize, uint value, byte valueSize)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    var networkAddress = (AcmpNetworkAddress)chip.Address;
                    // Unlike the sized read, which passes only the logical address, the write
                    // passes both the logical and physical addresses.
                    acmpApi.WriteReg(networkAddress.LogicalAddress, networkAddress.PhysicalAddress, address, addressSize, value, valueSize);
                    break;
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public void WriteRegs(IChip chip, Reg[] regs)
        {
            if (chip.Family == ChipFamily.VA7031 &&
                DiscoveringOptions.AcmpVa7031Ip16BitsAddressModeEnabled == true)
            {
                // Splits the regs into parallel address and value arrays in the same order, so
                // index i of each still belongs to the same register.
                var addresses = regs.Select(x => (uint)x.Address).ToArray();
                var values = regs.Select(x => x.Value).ToArray();
                WriteRegs(chip, addresses, 2, values, 4);
                return;
            }

            var api = GetApi(chip);
            switch (api)
            {
                case HifApi hifApi:
                    hifApi.WriteRegs(chip, regs);
                    break;
                default:
                    // Writes one register at a time in array order. If one write throws, the
                    // registers before it remain written and the rest are not attempted.
                    foreach (var reg in regs)
                    {
                        WriteReg(chip, (uint)reg.Address, reg.Value);
                    }
                    break;
            }
        }

        public void WriteRegs(IChip chip, uint[] addresses, byte addressSize, uint[] values, byte valueSize)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    byte logicalAddress = ((AcmpNetworkAddress)chip.Address).LogicalAddress;
                    acmpApi.WriteI2cRegs(logicalAddress, addresses, addressSize, values, valueSize);
                    break;
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public void WriteRegsData(IChip chip, uint address, byte[] data)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case DbgApi dbgApi:
                    dbgApi.WriteRegsData(address, data);
                    break;
                case HifApi hifApi:
                    hifApi.WriteRegsData(chip, address, data);
                    break;
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        /// <summary>
        /// ACMD registers take 16-bit addresses, such as the offsets from AcmdRegAddresses. They
        /// are served only by the ACMP and A-PHY app APIs, with no VA7031 diversion.
        /// </summary>
        public uint ReadAcmdReg(IChip chip, ushort address)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    return acmpApi.ReadAcmdReg(chip, address);
                case APhyAppApi aphyAppApi:
                    return aphyAppApi.ReadAcmdReg(chip.Address, address);
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        public void WriteAcmdReg(IChip chip, ushort address, uint value)
        {
            var api = GetApi(chip);
            switch (api)
            {
                case AcmpApi acmpApi:
                    acmpApi.WriteAcmdReg(chip, address, value);
                    break;
                case APhyAppApi aphyAppApi:
                    aphyAppApi.WriteAcmdReg(chip.Address, address, value);
                    break;
                default:
                    throw new Exception($"Protocol {api.Transport.Protocol} is not supported.");
            }
        }

        /// <summary>
        /// The order of these checks matters: debug access wins only for a local chip, then VCP,
        /// HIF1, then an ACMP interface, and finally an A-PHY app interface. A new API object is created on every call.
        /// </summary>
        private Api GetApi(IChip chip)
        {
            // A fixed api short-circuits every check, including the chip's locality. When it is
            // null, the connection constructor ran, so _connection is set.
            if (_api != null)
                return _api;

            // Debug access needs both protocol support and a local chip; a remote chip on the same
            // connection falls through to the checks below.
            if (_connection.Protocol.SupportsDbg() && chip.IsLocal)
            {
                return _connection.CreateDbgApi();
            }

            if (_connection.Protocol.SupportsVcp())
            {
                return _connection.CreateHifApi();
            }

            if (_connection.Protocol.SupportsHif1())
            {
                return _connection.CreateHif1Api();
            }

            if (_connection.Interface.Type.IsAcmp())
            {
                return _connection.CreateAcmpApi();
            }

            if (_connection.Interface.Type.IsAPhyApp())
            {
                return _connection.CreateAPhyApi();
            }

            // Reached only when no protocol or interface check matched.
            throw new Exception($"Interface {_connection.Interface.Type} protocol {_connection.Protocol} is not supported.");
        }

        private IPortConnection _connection;
        private Api _api;
    }
}
