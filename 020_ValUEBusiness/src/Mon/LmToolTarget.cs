/*
 * Reads monitored registers from one chip and turns them into rows of sample values for the
 * session's storage. The constructor picks a register-access API from the chip family and, for
 * Ayalon, from the active transport. GetRegisters then reads the storage's addresses through that
 * API. GetSample feeds those reads into the storage and takes its per-parameter values in storage
 * order. For Ayalon chips it also appends status columns whose names the constructor added, so
 * Names and each sample's value list keep the same length and order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Discovering;
using Privito.Discovering.Dbg;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using Privito.Discovering.Regs;
using Privito.Regs;
using ValUE.Business.Hif;
using ValUE.Common.Logging;

namespace ValUE.Business.Mon
{
    public class LmToolTarget
    {
        #region c'tor

        [SuppressMessage("ReSharper", "ThrowingSystemException", Justification = "we throw here a general exception!!!")]
        public LmToolTarget(Chip chip, LmToolSession session)
        {
            _chip = chip;
            _session = session;

            // Elnath and Tamir use Hif1Api when the chip reports mixed Hif1 support and HifApi
            // otherwise; any other family throws, so a target is never built without an API.
            switch (chip.Family)
            {
                case ChipFamily.Ayalon:
                    _api = CreateAyalonApi(chip);
                    break;
                case ChipFamily.Elnath:
                case ChipFamily.Tamir:
                    _api = chip.IsMixedHif1() ? (Api)new Hif1Api(chip.ActiveTransport) : new HifApi(chip.ActiveTransport);
                    break;
                default:
                    throw new ArgumentException("Incorrect Chip Family");
            }
            // Storage.Names builds a new list on each call, so appending the Ayalon columns
            // extends only this target's copy and not the storage's parameter list.
            _names = _session.Storage.Names;
            if (_chip.Family == ChipFamily.Ayalon)
                _names.AddRange(GetAdditionalAyalonColumns());
        }

        #endregion

        #region props

        public IEnumerable<string> Names
        {
            get { return _names; }
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns one value per entry in Names: stored parameter values first, then the Ayalon
        /// status values. A transient failure or an InvalidLeafException gives a sample that is all
        /// nulls but of the same length, so a missed sample keeps the columns aligned; other
        /// exceptions propagate.
        /// </summary>
        public LmToolSample GetSample()
        {
            var sample = new LmToolSample();
            try
            {
                var registers = GetRegisters(_session.Storage.RegistersAddresses, _session.Cancellation.Token);
                _session.Storage.UpdateValues(registers);

                sample.Values.AddRange(_session.Storage.ParametersValues.Select(x => (uint?)x));
                // ReadAdditionalAyalonInfo is a lazy iterator, so its device reads run inside this
                // AddRange and the handler below catches their failures.
                if (_chip.Family == ChipFamily.Ayalon)
                    sample.Values.AddRange(ReadAdditionalAyalonInfo());
            }
            catch (Exception e) when (e.ContainsTransient() || e.Contains<InvalidLeafException>()) //we want it logged only once, it is OK to miss 1 sample, but we need to track it on log files
            {
                // Values added before the failure are discarded and replaced as a whole.
                sample.Values = _names.Select(x => (uint?)null).ToList();
                Logs.Default.Warn("Failed to get LM Tool sample.", e);
            }
            return sample;
        }

        /// <summary>
        /// These names must stay in the same order as the values yielded by
        /// ReadAdditionalAyalonInfo: seven for a transmitter, six for a receiver, and both sets if
        /// a chip reports both roles.
        /// </summary>
        private IEnumerable<string> GetAdditionalAyalonColumns()
        {
            if (_chip.IsTx)
            {
                yield return "Five_Volts_from_DVD";
                yield return "Five_Volts_to_Link";
                yield return "HPD_From_Link";
                yield return "PIXEL_CLOCK";
                yield return "REAL_CLOCK";
                yield return "CABLE_LENGTH";
                yield return "BER";
            }

            if (_chip.IsRx)
            {
                yield return "Five_Volts_from_Link";
                yield return "HPD_From_TV";
                yield return "HPD_To_Link";
                yield return "PIXEL_CLOCK";
                yield return "HDBT_BER";
                yield return "CABLE_LENGTH";
            }
        }

        /// <summary>
        /// Reads the HPD and TMDS registers through whichever API type is in use, then yields
        /// values in the column order set by GetAdditionalAyalonColumns. DbgApi reads only those
        /// two registers, so BER keeps its default and cable length stays zero.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalVariableHidesMember", Justification = "the parameter hide is intentional")]
        private IEnumerable<uint?> ReadAdditionalAyalonInfo()
        {
            var api = _api as DbgApi;
            HpdReg hpdReg = null;
            TmdsSpeedReg tmdsReg = null;
            var ber = new BerStatus();
            var cableLength = 0u;
            if (api != null)
            {
                hpdReg = api.ReadReg<HpdReg>(_chip);
                tmdsReg = api.ReadReg<TmdsSpeedReg>(_chip);
            }
            var api1 = _api as Hif1Api;
            if (api1 != null)
            {
                hpdReg = api1.ReadReg<HpdReg>(_chip);
                tmdsReg = api1.ReadReg<TmdsSpeedReg>(_chip);
                ber = api1.RunCommand<GetBerCommand>(_chip).Ber;
                var mode = api1.RunCommand<GetOperationModeCommand>(_chip).Mode;
                // A failed cable-length read is logged and leaves the value at zero, so the rest
                // of the row is still produced.
                try
                {
                    cableLength = api1.RunCommand<GetCableLengthCommand>(_chip).Length;
                }
                catch (Exception e)
                {
                    Logs.Default.Warn("Failed to get cable length.", e);
                }
            }
            var api2 = _api as HifApi;
            if (api2 != null)
            {
                hpdReg = api2.ReadAyalonRegister<HpdReg>(_chip, _chip.HdbtPartner);
                tmdsReg = api2.ReadAyalonRegister<TmdsSpeedReg>(_chip, _chip.HdbtPartner);
                ber = api2.Get<BerVsLeaf>().On(_chip).Execute(x => x.Status);
                var mode = api2.GetOperationMode(_chip, _chip.LocalChip);
                try
                {
                    cableLength = (uint)api2.GetCableLength(_chip);
                }
                catch (Exception e)
                {
                    Logs.Default.Warn("Failed to get cable length.", e);
                }
            }
            if (_chip.IsTx)
            {
                yield return hpdReg.HdmiVoltage.Value;
                yield return hpdReg.HdbtVoltage;
                yield return hpdReg.HdbtHpd;
                yield return tmdsReg.Value;
                // REAL_CLOCK is always reported as zero, and a missing video BER below is reported
                // as zero.
                yield return 0;
                yield return cableLength;
                yield return (uint)(ber.Video ?? 0);
            }
            if (_chip.IsRx)
            {
                yield return hpdReg.HdbtVoltage;
                yield return hpdReg.HdmiHpd.Value;
                yield return hpdReg.HdbtHpd;
                yield return tmdsReg.Value;
                yield return (uint)(ber.Video ?? 0);
                yield return cableLength;
            }
        }

        /// <summary>
        /// With a USB or I2C active transport, only a local chip is served, through DbgApi on its
        /// I2C transport; a remote chip throws. Otherwise a protocol that supports VCP gets HifApi,
        /// and any other gets Hif1Api.
        /// </summary>
        private Api CreateAyalonApi(Chip chip)
        {
            ITransport transport = chip.ActiveTransport;

            if (transport.Protocol == ProtocolType.Usb || transport.Protocol == ProtocolType.I2C)
            {
                if (chip.IsLocal)
                    return new DbgApi(chip.GetTransport(ProtocolType.I2C));
                throw new ArgumentException("Expected I2C interface for Register Access on remote device");
            }
            if (transport.Protocol.SupportsVcp())
                return new HifApi(transport);
            return new Hif1Api(transport);
        }

        /// <summary>
        /// The Hif1 and Dbg paths read one address at a time in input order and check the token
        /// before each read, so cancellation throws OperationCanceledException between reads. The
        /// Hif path reads all addresses in one call, through the HDBT partner on Ayalon, and does
        /// not check the token.
        /// </summary>
        public Reg[] GetRegisters(uint[] addresses, CancellationToken cancellation)
        {
            if (_api is Hif1Api)
            {
                var api = (Hif1Api)_api;
                var regs = new List<Reg>();
                foreach (var address in addresses)
                {
                    cancellation.ThrowIfCancellationRequested();
                    var value = api.ReadReg(_chip, address);
                    regs.Add(new Reg(address, value));
                }
                return regs.ToArray();
            }
            if (_api is DbgApi)
            {
                var api = (DbgApi)_api;
                var regs = new List<Reg>();
                foreach (var address in addresses)
                {
                    cancellation.ThrowIfCancellationRequested();
                    var value = api.ReadReg(address);
                    regs.Add(new Reg(address, value));
                }
                return regs.ToArray();
            }
            if (_api is HifApi)
            {
                var api = (HifApi)_api;
                if (_chip.Family == ChipFamily.Ayalon)
                    return api.ReadAyalonRegisters(_chip, _chip.HdbtPartner, addresses);
                return api.ReadRegs(_chip, addresses);
            }
            throw new ArgumentException("Incorrect Api");
        }
        #endregion

        private readonly Chip _chip;
        private readonly LmToolSession _session;
        private readonly Api _api;
        private readonly List<string> _names = new List<string>();
    }
}
