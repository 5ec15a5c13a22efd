/*
 * Represents one chip reached through a PortConnection. It either keeps its own copy of the chip's
 * identity properties or, in proxy mode, forwards every identity read to an owning connection.
 * Debug, register, FIFO, HIF1 and VCP calls mostly pass through to the port connection, or to
 * helper APIs created for each call. Flash programming calls first pick a programming API from the
 * port's protocol and then hand it this connection. Discover fills the identity from a
 * ChipDiscoverer. Get and ToJsonString expose the identity as JSON built by ToJObject.
 */
using Privito.Common;
using Privito.Discovering;
using Privito.Regs;

using System;
using Privito.Communication;
using Privito.Images;
using Privito.Leaves;
using Privito.Programming;
using Privito.Abstractions;
using Privito.Discovering.Regs;
using Privito.Common.Ihex;
using System.Threading;
using Newtonsoft.Json.Linq;
using Privito.Discovering.Acmp;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;

namespace Privito.Helpers
{
	public class ChipConnection : IChipConnection
	{
        /// <summary>
        /// Identity snapshot. Only the IChip constructor fills these fields. The Flash setter
        /// writes _flash, and Discover may write others through ApplyTo. In proxy mode the fields
        /// keep their defaults and are never read, because every property below goes to Owner
        /// instead.
        /// </summary>
        private string _name;
        private string _fullName;
        private NetworkAddress _address;
        private bool _isLocal;
        private ChipFamily _family;
        private ChipType _type;
        private byte _revision;
        private ChipSide _side;
        private ChipGender _gender;
        private IFirmware _firmware;
        private IAPhyApp _aphyApp;
        private ChipIdentity _uniqueId;
        private UsbMode _usb2Mode;
        private UsbMode _usb3Mode;
        private IFlash _flash;
        private IChip _hdbtPartner;
        private IChip _aphyPartner;
        private ushort? _aphyPartnerPortId;

        public PortConnection PortConnection { get; }
        /// <summary>
        /// Casts this to IChipConnection so that the interface's GetTransportHandle is used to get
        /// the handle.
        /// </summary>
        public IntPtr TransportHandle => (this as IChipConnection).GetTransportHandle();
        public IntPtr ApiHandle { get; set; }
        /// <summary>
        /// A new Guid is made for each instance. A proxy and its owner therefore have different
        /// Guids even though every other identity value matches.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();
        public IChipConnection Owner { get; }
        /// <summary>
        /// True only when the owner constructor received a non-null owner. If null is passed there,
        /// the instance is not a proxy and its identity fields stay at their defaults.
        /// </summary>
        public bool IsProxyMode => Owner is not null;

        /// <summary>
        /// Each identity property reads Owner live in proxy mode, so later changes on the owner
        /// show up here. Otherwise it returns the local snapshot field.
        /// </summary>
        public string Name => IsProxyMode ? Owner.Name : _name;
        public string FullName => IsProxyMode ? Owner.FullName : _fullName;
        public NetworkAddress Address => IsProxyMode ? Owner.Address : _address;
        public bool IsLocal => IsProxyMode ? Owner.IsLocal : _isLocal;
        public ChipFamily Family => IsProxyMode ? Owner.Family : _family;
        public ChipType Type => IsProxyMode ? Owner.Type : _type;
        public byte Revision => IsProxyMode ? Owner.Revision : _revision;
        public ChipSide Side => IsProxyMode ? Owner.Side : _side;
        public ChipGender Gender => IsProxyMode ? Owner.Gender : _gender;
        public IFirmware Firmware => IsProxyMode ? Owner.Firmware : _firmware;
        public IAPhyApp APhyApp => IsProxyMode ? Owner.APhyApp : _aphyApp;
        public ChipIdentity UniqueId => IsProxyMode ? Owner.UniqueId : _uniqueId;
        public UsbMode Usb2Mode => IsProxyMode ? Owner.Usb2Mode : _usb2Mode;
        public UsbMode Usb3Mode => IsProxyMode ? Owner.Usb3Mode : _usb3Mode;

        /// <summary>
        /// Flash is the only identity property with a setter. A proxy refuses the write instead of
        /// changing the owner's flash.
        /// </summary>
        public IFlash Flash
        {
            get => IsProxyMode ? Owner.Flash : _flash;
            set
            {
                if (IsProxyMode) throw new InvalidOperationException("Can not set properties in Proxy mode.");
                _flash = value;
            }
        }

        public IChip HdbtPartner => IsProxyMode ? Owner.HdbtPartner : _hdbtPartner;
        public IChip APhyPartner => IsProxyMode ? Owner.APhyPartner : _aphyPartner;
        public ushort? APhyPartnerPortId => IsProxyMode ? Owner.APhyPartnerPortId : _aphyPartnerPortId;

        // Constructors ////////////////////////////////////////////////////////////////////////////
        public ChipConnection(PortConnection port, IChip chip)
        {
            PortConnection = port;

            _name = chip.Name;
            _fullName = chip.FullName;
            _address = chip.Address;
            _isLocal = chip.IsLocal;
            _family = chip.Family;
            _type = chip.Type;
            _revision = chip.Revision;
            _side = chip.Side;
            _gender = chip.Gender;
            _firmware = chip.Firmware;
            _aphyApp = chip.APhyApp;
            _uniqueId = chip.UniqueId;
            _usb2Mode = chip.Usb2Mode;
            _usb3Mode = chip.Usb3Mode;
            _flash = chip.Flash;
            _hdbtPartner = chip.HdbtPartner; 
            _aphyPartner = chip.APhyPartner;
            _aphyPartnerPortId = chip.APhyPartnerPortId;
        }

        /// <summary>
        /// Proxy constructor. Only the port is stored locally, and it may differ from the owner's
        /// port, while all identity comes from owner.
        /// </summary>
        public ChipConnection(PortConnection port, IChipConnection owner)
        {
            PortConnection = port;
            Owner = owner;
        }
        // Callbacks ///////////////////////////////////////////////////////////////////////////////
        public Action<RegFieldDefinition, uint> OnReadField { get; set; }
        public Action<RegFieldDefinition, int> OnReadFieldS { get; set; }
        public Action<RegDefinition, uint> OnReadReg { get; set; }
        public Action<RegFieldDefinition, uint> OnWriteField { get; set; }
        public Action<RegFieldDefinition, int> OnWriteFieldS { get; set; }
        public Action<RegDefinition, uint> OnWriteReg { get; set; }

        // ChipConnection //////////////////////////////////////////////////////////////////////////
        #region Implementation

        public void Discover()
		{
			// The identity of a proxy belongs to its owner, so discovery here would have nowhere
			// to store its results.
			if (IsProxyMode) throw new InvalidOperationException("Can not run Discover in Proxy mode.");
			// The discoverer receives the firmware of the port's local chip, or null when the port
			// has no local chip. The result is then applied back onto this instance.
			new ChipDiscoverer(this, PortConnection.Chips.Local?.Firmware).Discover().ApplyTo(this);
		}

        /// <summary>
        /// Reuses the collection's query matching by wrapping this connection in a one-element
        /// collection. A match exists when SingleOrNull returns something.
        /// </summary>
        public bool Matches(string query)
        {
			ChipConnectionCollection connections = new(new ChipConnection[] { this });
			return connections.SingleOrNull(query) is not null;
        }

		/// <summary>
		/// The path is a JSONPath relative to the root object built by ToJObject. For example,
		/// "Firmware.StrVersion" yields the padded version text, and "ChipFamily" yields the family
		/// name or an empty string when the family is Unknown.
		/// </summary>
		public string Get(string path)
		{
			var json = ToJObject();

			JToken token;

			try
			{
				token = json.SelectToken($"$.{path}");
			}
			catch (Exception e)
			{
				// A malformed path fails while parsing. That error is wrapped with the offending
				// path, while a well-formed path that matches nothing falls through to the null
				// check below.
				throw new Exception($"Invalid property path \"{path}\".", e);
			}

			if (token is null)
			{
				throw new ArgumentException($"Invalid property path \"{path}\".");
			}

			// Converts the matched token to a string, so numeric leaves such as
			// Firmware.IntVersion.Major come back as text.
			return token.Value<string>();
		}

		public string ToJsonString()
			=> ToJObject().ToString();

		/// <summary>
		/// Unknown enum values become empty strings rather than "Unknown". Vcp is null unless the
		/// address is a VcpNetworkAddress, and its ids are four hex digits (0x1A becomes "001A").
		/// Usb and Usb2 both come from Usb2Mode. Discovered and IsRemote are opposite views of
		/// IsLocal. StrVersion pads each part to three digits, so 1.2.15 becomes "001.002.015".
		/// Firmware must not be null because its Version is always read. Null Firmware.Bytes gives
		/// an empty Hex.
		/// </summary>
		internal JObject ToJObject() => JObject.FromObject(new
		{
			Guid = new { Guid },
			Port = this.GetPortName(),
			Protocol = PortConnection.Protocol != Privito.Communication.ProtocolType.Unknown ?
				PortConnection.Protocol.GetProtocolFamily().ToString() : string.Empty,
			ChipAddress = Address.ToString(),
			Vcp = Address is VcpNetworkAddress vcp ? new
			{
				ChipMac = vcp.Mac.ToString(""),
				VcpPortId = vcp.PortId.ToString("X4"),
				VcpSubsystemId = vcp.SubsystemId.ToString("X4"),
			} : null,
			Discovered = IsLocal,
			IsRemote = !IsLocal,
			Core = Family.IsAPhy(),
			ChipFamily = Family != ChipFamily.Unknown ? Family.ToString() : string.Empty,
			ChipType = Type != ChipType.Unknown ? Type.ToString() : string.Empty,
			ChipSide = Side != ChipSide.Unknown ? Side.ToString() : string.Empty,
			ChipGender = Gender != ChipGender.Unknown ? Gender.ToString() : string.Empty,
			Usb = Usb2Mode != UsbMode.Unknown ? Usb2Mode.GetFullName() : string.Empty,
			Usb2 = Usb2Mode != UsbMode.Unknown ? Usb2Mode.GetFullName() : string.Empty,
			Usb3 = Usb3Mode != UsbMode.Unknown ? Usb3Mode.GetFullName() : string.Empty,
			Firmware = new
			{
				IntVersion = new
				{
					Major = Firmware.Version.Major,
					Minor = Firmware.Version.Minor,
					Patch = Firmware.Version.Patch,
					Revision = Firmware.Version.Revision,
				},
				StrVersion = $"{Firmware.Version.Major:D3}.{Firmware.Version.Minor:D3}.{Firmware.Version.Patch:D3}",
				Hex = Privito.Common.HexString.ToHex(Firmware.Bytes ?? Array.Empty<byte>(), ""),
			},
			UniqueId = UniqueId != ChipIdentity.Empty ? UniqueId.ToString("") : string.Empty,
		});

        #endregion

        // Per-Chip methods ////////////////////////////////////////////////////////////////////////
        #region Implementation

        #region IChipConnection
        IPortConnection IChipConnection.PortConnection => PortConnection;
        /// <summary>
        /// Explicit interface members expose the same port and handle as the public members.
        /// </summary>
        IntPtr IChipConnection.TransportHandle => TransportHandle;
        #endregion

        #region Dbg
        /// <summary>
        /// Debug members forward to the port unchanged. This connection is not passed along, so the
        /// port's debug access is used no matter which chip this object describes.
        /// </summary>
        public bool SupportsDbg() => PortConnection.SupportsDbg();
            
        public uint DbgRead(uint reg) => PortConnection.DbgRead(reg);
        public uint DbgRead(string reg, IRegDatabase database) => PortConnection.DbgRead(reg, database);
        public uint DbgRead(RegDefinition reg)
            => PortConnection.DbgRead(reg);
        public void DbgRead(Reg reg)
            => PortConnection.DbgRead(reg);
        public byte[] DbgReadData(uint reg, uint length)
            => PortConnection.DbgReadData(reg, length);
            
        public void DbgWrite(uint reg, uint value)
            => PortConnection.DbgWrite(reg, value);
        public void DbgWrite(string reg, uint value, IRegDatabase database)
            => PortConnection.DbgWrite(reg, value, database);
        public void DbgWrite(RegDefinition reg, uint value)
            => PortConnection.DbgWrite(reg, value);
        public void DbgWrite(Reg reg)
            => PortConnection.DbgWrite(reg);
        public void DbgWriteData(uint reg, string data)
            => PortConnection.DbgWriteData(reg, data);
        public void DbgWriteData(uint reg, byte[] data)
            => PortConnection.DbgWriteData(reg, data);
        #endregion

        #region Acmp
        /// <summary>
        /// Only chips with an ACMP network address support FIFO access. The chip's network address
        /// (address1) is sent along with the FIFO address, and a fresh ACMP API is created for each
        /// call.
        /// </summary>
        public byte[] ReadFifo(uint address, uint length)
            => Address is AcmpNetworkAddress address1
                ? PortConnection.CreateAcmpApi().ReadFifo(address1, address, length)
                : throw new Exception($"Address of type {nameof(AcmpNetworkAddress)} expected.");
        
        /// <summary>
        /// Same address check as ReadFifo. Any other address type throws before anything is sent.
        /// </summary>
        public void WriteFifo(uint address, byte[] data)
        {
            if (Address is AcmpNetworkAddress address1)
                PortConnection.CreateAcmpApi().WriteFifo(address1, address, data);
            else
                throw new Exception($"Address of type {nameof(AcmpNetworkAddress)} expected.");
        }
        #endregion

        #region Hif1
        /// <summary>
        /// Decided from the protocol alone, whereas SupportsDbg and SupportsVcp ask the port
        /// connection.
        /// </summary>
        public bool SupportsHif1() => PortConnection.Protocol.SupportsHif1();

        public byte[] Hif1Run(string command, byte size)
            => PortConnection.Hif1Run(command, size);
        public byte[] Hif1Run(byte[] command, byte size)
            => PortConnection.Hif1Run(command, size);

        /// <summary>
        /// IsLocal chooses which of the two commands is sent. The size is passed on unchanged.
        /// </summary>
        public byte[] Hif1Run(string commandLocal, string commandRemote, byte size)
            => IsLocal switch
            {
                true => PortConnection.Hif1Run(commandLocal, size),
                _ => PortConnection.Hif1Run(commandRemote, size),
            };
        public byte[] Hif1Run(byte[] commandLocal, byte[] commandRemote, byte size)
            => IsLocal switch
            {
                true => PortConnection.Hif1Run(commandLocal, size),
                _ => PortConnection.Hif1Run(commandRemote, size),
            };

        /// <summary>
        /// Passes this connection, so the HIF1 API can use this chip when reading the entity.
        /// </summary>
        public byte[] Hif1ReadHdcdEntity(ushort entityId, byte size)
        {
            return PortConnection.CreateHif1Api().ReadHdcdEntity(this, entityId, size, false);
        }
        #endregion

        #region Images
        /// <summary>
        /// The overloads of each image operation chain down to the fullest one. Missing arguments
        /// become a null status and CancellationToken.None.
        /// </summary>
        public void EraseFull()
            => EraseFull(CancellationToken.None);

        public void EraseFull(CancellationToken cancel)
            => EraseFull(null, cancel);

        /// <summary>
        /// A null status becomes a default-constructed progress argument. Otherwise the caller's
        /// IProgress is wrapped so that the API's two-argument reports reach it as tuples. The same
        /// conversion appears in every image operation below.
        /// </summary>
        public void EraseFull(IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().EraseFull(this, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        public void EraseBank(uint bank)
            => EraseBank(bank, CancellationToken.None);

        public void EraseBank(uint bank, CancellationToken cancel)
            => EraseBank(bank, null, cancel);

        public void EraseBank(uint bank, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().EraseBank(this, bank, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        public void Burn(string path)
            => Burn(path, null, null, CancellationToken.None);

        /// <summary>
        /// The bank is a plain uint here and becomes uint? at the private overload, where it is
        /// applied to the loaded image.
        /// </summary>
        public void Burn(string path, uint bank)
            => Burn(path, bank, null, CancellationToken.None);

        public void Burn(string path, CancellationToken cancel)
            => Burn(path, null, null, cancel);

        public void Burn(string path, uint bank, CancellationToken cancel)
            => Burn(path, bank, null, cancel);

        /// <summary>
        /// The cast to uint? selects the private Burn overload. Without it this call would resolve
        /// to this same method and recurse forever.
        /// </summary>
        public void Burn(string path, uint bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
            => Burn(path, (uint?)bank, status, cancel);

        /// <summary>
        /// Loads the image from Intel-hex storage, applies the bank if one is given, then burns it
        /// through the Image overload.
        /// </summary>
        public void Burn(ImageIhexStorage storage, uint? bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
        {
            var image = LoadImage(storage, bank);
            Burn(image, status, cancel);
        }

        public void Burn(Image image, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().Burn(this, image, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        /// <summary>
        /// The programming API is created before the file is loaded, so an unsupported protocol
        /// throws before the image is read.
        /// </summary>
        private void Burn(string path, uint? bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
        {
            var api = CreateProgrammingApi();
            var image = LoadImage(path, bank);
            api.Burn(this, image, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);
        }

        public void Verify(string path)
            => Verify(path, null, null, CancellationToken.None);

        public void Verify(string path, uint bank)
            => Verify(path, bank, null, CancellationToken.None);

        public void Verify(string path, CancellationToken cancel)
            => Verify(path, null, null, cancel);

        public void Verify(string path, uint bank, CancellationToken cancel)
            => Verify(path, bank, null, cancel);

        /// <summary>
        /// The cast to uint? routes to the private Verify overload instead of calling this method
        /// again.
        /// </summary>
        public void Verify(string path, uint bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
            => Verify(path, (uint?)bank, status, cancel);

        private void Verify(string path, uint? bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
        {
            var image = LoadImage(path, bank);
            Verify(image, status, cancel);
        }

        public void Verify(ImageIhexStorage storage, uint? bank, IProgress<(int progress, string step)> status, CancellationToken cancel)
        {
            var image = LoadImage(storage, bank);
            Verify(image, status, cancel);
        }

        public void Verify(Image image, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().Verify(this, image, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        /// <summary>
        /// Casts to VcpProgrammingApi, so an InvalidCastException is thrown whenever the protocol
        /// selects the HIF1 or ACMP programming API.
        /// </summary>
        public void FastVerify(Image image, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            ((VcpProgrammingApi)CreateProgrammingApi()).FastVerify(this, image, status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        public void Load(string path)
            => Load(path, CancellationToken.None);

        public void Load(string path, CancellationToken cancel)
            => Load(path, null, cancel);

        /// <summary>
        /// Unlike Burn and Verify, the image is loaded without any bank override.
        /// </summary>
        public void Load(string path, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().Load(this, Image.Load(path), status == null ? new() : new(new ProgressAdapter(status).Report), cancel);

        public void Reset()
            => CreateProgrammingApi().Reset(this);

        public void DumpFull(string path)
           => DumpFull(path, CancellationToken.None);

        public void DumpFull(string path, CancellationToken cancel)
            => DumpFull(path, null, cancel);

        /// <summary>
        /// The whole flash is read through the programming API, and the result is saved to path
        /// only after the dump returns.
        /// </summary>
        public void DumpFull(string path, IProgress<(int progress, string step)> status, CancellationToken cancel)
            => CreateProgrammingApi().DumpFull(this, status == null ? new() : new(new ProgressAdapter(status).Report), cancel).Save(path);

        public void DumpBank(string path, uint bank)
            => DumpBank(path, bank, CancellationToken.None);

        public void DumpBank(string path, uint bank, CancellationToken cancel)
            => DumpBank(path, bank, null, cancel);

        /// <summary>
        /// A bank dump is always requested in linear mode before it is saved.
        /// </summary>
        public void DumpBank(string path, uint bank, IProgress<(int progress, string step)> status, CancellationToken cancel) =>
            CreateProgrammingApi().DumpBank(this, bank, DumpMode.Linear, status == null ? new() : new(new ProgressAdapter(status).Report), cancel).Save(path);

        #endregion

        #region Image Helpers
        /// <summary>
        /// The order of checks matters. A debug-capable protocol with a local chip returns a VCP
        /// API straight away. A debug-capable protocol with a remote chip falls through to the VCP
        /// check. Only that second VCP branch sets the EEPROM leaf for Iteiot chips, so a local
        /// Iteiot chip on a debug-capable protocol does not get it. HIF1 and ACMP come next, and
        /// any other protocol throws.
        /// </summary>
        private IProgrammingApi CreateProgrammingApi()
        {
            var type = PortConnection.Protocol;
            if (type.SupportsDbg() && IsLocal) return new VcpProgrammingApi(PortConnection.GetVcpTransport());
            else if (type.SupportsVcp())
            {
                var api = new VcpProgrammingApi(PortConnection.GetVcpTransport());
                if (Family == ChipFamily.Iteiot)
                    api.EpromLeafAddress = (LeafAddress)LeafAddresses.IteEprom;
                return api;
            }
            else if (type.SupportsHif1()) return new Hif1ProgrammingApi(PortConnection.GetHif1Transport());
            else if (type.IsAcmp()) return new AcmpProgrammingApi(PortConnection.GetTransport(ProtocolType.AcmpTcp));
            throw new Exception($"Protocol {type} is not supported.");
        }

        /// <summary>
        /// The bank is applied only to a SingleImage. Other image kinds, or a null bank, leave the
        /// image unchanged. The same instance is returned either way.
        /// </summary>
        private Image TrySetBank(Image image, uint? bank)
        {
            if (bank.HasValue) 
                (image as SingleImage)
                    ?.SetBankNumber(bank.Value);

            return image;
        }

        private Image LoadImage(string path, uint? bank)
            => TrySetBank(Image.Load(path), bank);

        private Image LoadImage(ImageIhexStorage storage, uint? bank)
            => TrySetBank(Image.Load(storage), bank);
        #endregion

        #region Raw Register
        // Raw - ACMD: Raw register access using ACMD protocol

        public uint ReadAcmdReg(ushort reg) => new RegApi(PortConnection).ReadAcmdReg(this, reg);
        /// <summary>
        /// Only whole registers are accepted. The register's address is narrowed to 16 bits before
        /// reading. For TResult of Reg, a new Reg with the read value is returned. Any other type
        /// goes through Convert.ChangeType, which throws OverflowException for example when
        /// 0x80000000 is converted to int.
        /// </summary>
        public TResult ReadAcmdReg<TResult>(string reg, IRegDatabase database)
        {
            RegUri uri = RegUri.Parse(reg);
            if (uri.FieldExists) throw new ArgumentException("Reading register using 'reg.field' notation is not allowed.");
            var _reg = database.GetReg(uri);
            var result = ReadAcmdReg((ushort)_reg.Address16);

            if (typeof(TResult) == typeof(Reg))
            {
                return (TResult)(object)new Reg(_reg) { Value = result };
            }

            return (TResult)Convert.ChangeType(result, typeof(TResult));
        }

        public void ReadAcmdReg(Reg reg) => reg.Value = ReadAcmdReg((ushort)reg.Address16);
        /// <summary>
        /// Two separate transactions: a read, then a write. Mask bits are cleared and value is ORed
        /// in, but value bits outside the mask are not cleared. For example, with 0xFF read, mask
        /// 0x0F and value 0x05, the write is 0xF5.
        /// </summary>
        public void ReadModifyWriteAcmdReg(ushort reg, uint value, uint mask)
        {
            var reg_value = ReadAcmdReg(reg);
            reg_value = (reg_value & (~mask)) | value;
            WriteAcmdReg(reg, reg_value);
        }

        public void WriteAcmdReg(ushort reg, uint value) => new RegApi(PortConnection).WriteAcmdReg(this, reg, value);
        /// <summary>
        /// Same parsing and whole-register rule as the read overload. The register is resolved
        /// through the database and written at its 16-bit address.
        /// </summary>
        public void WriteAcmdReg(string reg, uint value, IRegDatabase database)
        {
            RegUri uri = RegUri.Parse(reg);
            if (uri.FieldExists) throw new ArgumentException("Reading register using 'reg.field' notation is not allowed.");
            var _reg = database.GetReg(uri);
            WriteAcmdReg((ushort)_reg.Address16, value);
        }

        public void WriteAcmdReg(Reg reg) => WriteAcmdReg((ushort)reg.Address16, reg.Value);
        #endregion

        #region Extensions
        /// <summary>
        /// Every extension member passes this connection to ChipConnectionOperations, which
        /// performs the actual access.
        /// </summary>
        public uint ReadField(string field, IRegDatabase database) => ChipConnectionOperations.ReadField(this, field, database);
        public uint ReadField(string field, IRegDatabase database, bool ignoreCase) => ChipConnectionOperations.ReadField(this, field, database, ignoreCase);
        public int ReadFieldS(string field, IRegDatabase database) => ChipConnectionOperations.ReadFieldS(this, field, database);
        public int ReadFieldS(string field, IRegDatabase database, bool ignoreCase) => ChipConnectionOperations.ReadFieldS(this, field, database, ignoreCase);
        public uint ReadReg(uint reg) => ChipConnectionOperations.ReadReg(this, reg);
        public void ReadModifyWriteReg(uint reg, uint value, uint mask) => ChipConnectionOperations.ReadModifyWriteReg(this, reg, value, mask);
        public uint ReadReg(string reg, IRegDatabase database) => ChipConnectionOperations.ReadReg(this, reg, database);
        public TResult ReadReg<TResult>(string reg, IRegDatabase database) => ChipConnectionOperations.ReadReg<TResult>(this, reg, database);
        public uint ReadReg(RegDefinition reg) => ChipConnectionOperations.ReadReg(this, reg);
        public void ReadReg(Reg reg) => ChipConnectionOperations.ReadReg(this, reg);
        public uint ReadReg(uint address, byte addressSize, byte valueSize) => ChipConnectionOperations.ReadReg(this, address, addressSize, valueSize);
        public uint[] ReadRegs(uint[] regs) => ChipConnectionOperations.ReadRegs(this, regs);
        public TResult[] ReadRegs<TResult>(string[] regs, IRegDatabase database) => ChipConnectionOperations.ReadRegs<TResult>(this, regs, database);
        public byte[] ReadRegsData(uint reg, uint length) => ChipConnectionOperations.ReadRegsData(this, reg, length);
        public bool CompareReg(uint reg, uint value, uint mask) => ChipConnectionOperations.CompareReg(this, reg, value, mask);
        public void WaitRegMicroseconds(uint reg, uint value, uint mask, uint period, bool throwOnFailure) => ChipConnectionOperations.WaitRegMicroseconds(this, reg, value, mask, period, throwOnFailure);
        /// <summary>
        /// Microseconds become milliseconds by integer division. For example, 1500 µs sleeps 1 ms,
        /// and anything under 1000 µs becomes Thread.Sleep(0).
        /// </summary>
        public void WaitMicroseconds(uint period) => Thread.Sleep((int)(period / 1000));
        public void WriteField(string field, uint value, IRegDatabase database) => ChipConnectionOperations.WriteField(this, field, value, database);
        public void WriteField(string field, uint value, IRegDatabase database, bool ignoreCase) => ChipConnectionOperations.WriteField(this, field, value, database, ignoreCase);
        public void WriteFieldS(string field, int value, IRegDatabase database) => ChipConnectionOperations.WriteFieldS(this, field, value, database);
        public void WriteFieldS(string field, int value, IRegDatabase database, bool ignoreCase) => ChipConnectionOperations.WriteFieldS(this, field, value, database, ignoreCase);
        public void WriteReg(uint reg, uint value) => ChipConnectionOperations.WriteReg(this, reg, value);
        public void WriteReg(string reg, uint value, IRegDatabase database) => ChipConnectionOperations.WriteReg(this, reg, value, database);
        public void WriteReg(RegDefinition reg, uint value) => ChipConnectionOperations.WriteReg(this, reg, value);
        public void WriteReg(Reg reg) => ChipConnectionOperations.WriteReg(this, reg);
        public void WriteReg(uint address, byte addressSize, uint value, byte valueSize) => ChipConnectionOperations.WriteReg(this, address, addressSize, value, valueSize);
        public void WriteRegs(uint[] addresses, uint[] values) => ChipConnectionOperations.WriteRegs(this, addresses, values);
        public void WriteRegs(Reg[] regs) => ChipConnectionOperations.WriteRegs(this, regs);
        public void WriteRegs(uint[] addresses, byte addressSize, uint[] values, byte valueSize) => ChipConnectionOperations.WriteRegs(this, addresses, addressSize, values, valueSize);
        /// <summary>
        /// The hex text is converted with an empty separator and then takes the same path as the
        /// byte overload.
        /// </summary>
        public void WriteRegsData(uint reg, string data) => ChipConnectionOperations.WriteRegsData(this, reg, HexString.ToBytes(data, ""));
        public void WriteRegsData(uint reg, byte[] data) => ChipConnectionOperations.WriteRegsData(this, reg, data);
        #endregion

        #region VCP
        /// <summary>
        /// String leaves are parsed with LeafAddress.Parse and cast to uint. Every VCP call ends in
        /// a HIF API created for that call and given this connection.
        /// </summary>
        public bool SupportsVcp() => PortConnection.SupportsVcp();

        public byte[] VcpGet(string leaf, ushort size)
            => VcpGet((uint)LeafAddress.Parse(leaf), size);
        public byte[] VcpGet(uint leaf, ushort size)
            => PortConnection.CreateHifApi().Get(this, leaf, size);

        public byte[] VcpGetP(string leaf, ushort size, byte[] parameter)
            => VcpGetP((uint)LeafAddress.Parse(leaf), size, parameter);
        /// <summary>
        /// The parameter is given as hex text with no separator and converted to bytes before the
        /// numeric overload runs.
        /// </summary>
        public byte[] VcpGetP(string leaf, ushort size, string parameter)
            => VcpGetP((uint)LeafAddress.Parse(leaf), size, HexString.ToBytes(parameter, ""));
        public byte[] VcpGetP(uint leaf, ushort size, byte[] parameter)
            => PortConnection.CreateHifApi().GetP(this, leaf, size, parameter);

        public byte[] VcpSet(string leaf, byte[] data)
            => VcpSet((uint)LeafAddress.Parse(leaf), data);
        public byte[] VcpSet(string leaf, string data)
            => VcpSet((uint)LeafAddress.Parse(leaf), HexString.ToBytes(data, ""));
        public byte[] VcpSet(uint leaf, byte[] data)
            => PortConnection.CreateHifApi().Set(this, leaf, data);
        #endregion
        #endregion

        /// <summary>
        /// Bridges the programming APIs' two-argument Report to the caller's IProgress of a
        /// (progress, step) tuple. Its Report method is what the image operations pass as the
        /// progress argument.
        /// </summary>
        private class ProgressAdapter
        {
            private IProgress<(int progress, string step)> _status;

            public ProgressAdapter(IProgress<(int progress, string step)> status)
            {
                _status = status;
            }

            public void Report(int progress, string step)
                => _status.Report((progress, step));
        }
    }
}
