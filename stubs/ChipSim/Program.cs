// Stands in for a chip on a serial line: no chip is attached to these machines, so this program plays
// one VS6320 (HDBaseT, two-sided) on a pseudo-terminal linked as /dev/ttyUSB<n>, which 014's UART
// lister shows. It answers what Privito's own transports send, with the project's own classes.
//
//   dotnet stubs/ChipSim/bin/Debug/net10.0/ChipSim.dll [--link /dev/ttyUSB9] [--side TX|RX]
//       [--rom 1.0.0] [--flash image.hex] [--id 0011223344AA]
//
// On the line (Program.cs):
// - RIF (014 Rif): frames ESC type ... ESC END, read with RifSerializer. A VCP frame (type Vcp) gets a
//   VCP reply frame; the firmware log lines written since the last reply go out first, each as a RIF
//   Log frame (RifTransport keeps them as firmware logs).
// - DBG (014 Dbg): "rAAAAAAAA\n" -> "AAAAAAAA=VVVVVVVV\r\nReady\r\n", "wAAAAAAAA VVVVVVVV\n" -> "\r\nReady\r\n",
//   fast burn "B<len><data>\r\n" and fast verify "T<len><data>\r\n" (cursors, see Chip.FastBurn).
//   Registers are a 32-bit word map (unwritten words read 0), shared with the HIF register leaves.
//   VcpDbgTransport's mailbox (ControlAddress/DataAddress) runs VCP frames over DBG.
//
// VCP (Chip.HandleVcp): frames are read and built with VcpFrame/VcpTlv/HifPacket. Frames for the zero
// MAC or the chip's MAC are answered (others: nothing at that address, no reply); a wrong sub type,
// payload type, length or checksum gets that VcpReturnCode. Each HIF Get/GetP/Set packet gets a reply
// packet with the same type, leaf and size, a body and a HifReturnCode (CommandReady; WrongInput,
// CommandNotSupported or CommandFailed when refused). Leaves (008 LeafAddresses):
// - VersionID: 015 FirmwareInfo layout, 8 bytes: product code (ProductCodes, VS6320), flags (bit 0
//   TX side, bit 1 full firmware), major, minor, patch, revision, running bank, family flags (bit 0
//   wait state: running from ROM, bank 0). UniqueChipId and ChipId: the 6 id bytes. MacAddress: 02 and
//   id bytes 1-5. Gender: 1 (Master) on the TX side, 0 (Slave) on RX. Read-only leaves refuse a Set.
// - EntityId (Set, HdcdEntityId big-endian) selects what EntityData gives: ChipType {0,0,0,code},
//   FirmwareInfoExtended the firmware info, DeviceDescriptionString/ProductType/UserDevice
//   DescriptionString/VendorId the bytes last set to those leaves.
// - Eprom (Set, EpromLeaf): [opcode, bank, size (2), address (4), data]; Read -> the bytes, Write ->
//   NOR programming (bits only go from 1 to 0, so unerased flash does not verify), Erase -> 0xFF over
//   the whole bank (size 0) or size sectors (Gen3FlashInfo.SectorSize) from the address,
//   ReadStatusRegister -> 4 bytes, EpromStatus in byte 3 (operations end before the reply, so
//   WriteInProgress stays 0). StartSafeBurn/StartFwValidation/FastVerify are not supported.
//   Addresses are relative to the bank. Bank 255: the whole flash (2 MB, erased 0xFF at start);
//   bank 0: the flash header up to the first bank; banks 1..n: as the burned flash header lists them
//   (011 FlashHeaderImage at flash address 0). A bank not in the header is CommandFailed.
// - BankHeader (GetP, parameter = bank): bank 0 the burned flash header (its header size), other banks
//   their first 255 bytes. BanksInfo: BanksInfoDynamicLeaf records (number, type code, firmware info,
//   size, checksum) of the header's banks, read with 011 FirmwareImage (UptImage for UPT banks).
//   ActiveBank/CurrentBank: the running bank. ActiveUptBank and CurrentUpt (Active): the first Upt/OverlayBank bank.
//   SelectedImage (Set: BankType A..D = bank 1..4), SelectedImageVersion, SelectedImageSize.
// - Reset (Set): reboot. The chip runs the firmware of the first ApplicationFw/Firmware bank holding
//   a VS6320 image (selected image first, then the header's active banks); with none it waits in ROM
//   (--rom version). So a burned image's version becomes the running one after a reset.
// - Registers (RegistersLeaf: GetP read list/range, Set write list/range), MultiregAddress (Set) and
//   MultiregData (Get/Set): the register map.
// - LogHistory (newest lines that fit) and RemoteLog (each line once): FirmwareLogBaseLeaf records.
// - DscControl: the SPI flash (16 MB, 24-bit addresses) behind each internal port (CydaLio DSC).
// - Any other leaf is plain memory: a Set keeps the bytes, a Get/GetP gives them cut or zero-padded
//   to the size asked for (zeros when never set).
using System.Runtime.InteropServices;
using System.Text;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using Privito.Communication.Dbg;
using Privito.Communication.Rif;

namespace ChipSim
{
    static class Program
    {
        const int O_RDWR = 0x2;
        const int O_NOCTTY = 0x100;
        const byte Esc = 0x1B;
        const byte End = 0xB0;

        static readonly List<PosixSignalRegistration> _signals = new List<PosixSignalRegistration>();

        static int Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var link = Option("--link", "/dev/ttyUSB9");
            var side = Enum.Parse<ChipSide>(Option("--side", "TX"), true);
            var rom = new FirmwareVersion(Option("--rom", "1.0.0"));
            var flash = Option("--flash", null) is { } path ? ImageIhexStorage.Load(path) : null;
            var id = Option("--id", null) is { } hex
                ? HexString.ToBytes(hex, "")
                : new[] { ProductCodes.GetChipCode(Chip.Type), (byte)side }.Concat(ByteConverter.GetBytes(Crc32.Calculate(Encoding.ASCII.GetBytes(link)))).ToArray();

            var master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine($"No pseudo-terminal: errno {Marshal.GetLastWin32Error()}.");
                return 1;
            }

            var slaveName = Marshal.PtrToStringAnsi(ptsname(master));
            // The slave stays open here too, so the terminal lives on between clients and reads
            // of the master wait for data instead of failing when no client has it open.
            var slave = open(slaveName, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            if (slave < 0 || tcgetattr(slave, termios) != 0)
            {
                Console.Error.WriteLine($"{slaveName} can not be set up: errno {Marshal.GetLastWin32Error()}.");
                return 1;
            }

            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);

            var existing = new FileInfo(link);
            if (existing.LinkTarget != null)
            {
                existing.Delete();
            }
            else if (existing.Exists)
            {
                Console.Error.WriteLine($"{link} exists and is not a link.");
                return 1;
            }

            File.CreateSymbolicLink(link, slaveName);
            void Unlink()
            {
                if (new FileInfo(link).LinkTarget == slaveName)
                {
                    File.Delete(link);
                }
            }

            AppDomain.CurrentDomain.ProcessExit += (s, e) => Unlink();
            _signals.Add(PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => Unlink()));
            _signals.Add(PosixSignalRegistration.Create(PosixSignal.SIGINT, c => Unlink()));

            Console.WriteLine($"{Chip.Type} ({side}, id {HexString.ToHex(id, "")}) on {link} -> {slaveName}");
            var chip = new Chip(side, id, rom, flash);
            Serve(master, chip);
            return 0;
        }

        static void Serve(int master, Chip chip)
        {
            var input = new List<byte>();
            var buffer = new byte[4096];
            while (true)
            {
                var count = (int)read(master, buffer, buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }

                input.AddRange(buffer.Take(count));
                for (var reply = Take(input, chip); reply != null; reply = Take(input, chip))
                {
                    for (var sent = 0; sent < reply.Length;)
                    {
                        var written = (int)write(master, reply.Skip(sent).ToArray(), reply.Length - sent);
                        sent += Math.Max(written, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Takes one whole request off the input and gives the bytes to send back (maybe none), or
        /// null while no whole request is there. Bytes between requests (RIF stub zeros, noise) are
        /// skipped.
        /// </summary>
        static byte[] Take(List<byte> input, Chip chip)
        {
            var start = input.FindIndex(x => x == Esc || "rwBT".IndexOf((char)x) >= 0);
            input.RemoveRange(0, start < 0 ? input.Count : start);
            if (input.Count < 2)
            {
                return null;
            }

            if (input[0] == Esc)
            {
                return TakeRif(input, chip);
            }

            var length = input[0] == 'r' || input[0] == 'w' ? input.IndexOf((byte)'\n') + 1 : input[1] + 4;
            if (length == 0 && input.Count >= 19)
            {
                // "w" lines, the longest, have 19 bytes: this is no DBG request.
                input.RemoveAt(0);
                return Array.Empty<byte>();
            }

            return length > 0 && input.Count >= length ? Dbg(Cut(input, length), chip) : null;
        }

        static byte[] TakeRif(List<byte> input, Chip chip)
        {
            if (!RifMessage.IsValidMessageType(input[1]))
            {
                input.RemoveAt(0);
                return Array.Empty<byte>();
            }

            for (var i = 2; i + 1 < input.Count; i++)
            {
                if (input[i] == Esc && input[i + 1] == Esc)
                {
                    i++;
                }
                else if (input[i] == Esc && input[i + 1] != End)
                {
                    // A frame broken off by a new start: the next one begins here.
                    input.RemoveRange(0, i);
                    return Array.Empty<byte>();
                }
                else if (input[i] == Esc)
                {
                    var message = RifSerializer.Deserialize(Cut(input, i + 2));
                    var reply = message?.Type == RifMessageType.Vcp ? chip.HandleVcp(message.Payload) : null;
                    var output = new List<byte>();
                    while (chip.PendingLogs.Count > 0)
                    {
                        output.AddRange(RifSerializer.Serialize(RifMessageType.Log, Encoding.ASCII.GetBytes(chip.PendingLogs.Dequeue()), false));
                    }

                    if (reply != null)
                    {
                        output.AddRange(RifSerializer.Serialize(RifMessageType.Vcp, reply, false));
                    }

                    return output.ToArray();
                }
            }

            return null;
        }

        static byte[] Dbg(byte[] request, Chip chip)
        {
            DbgExchange exchange;
            try
            {
                exchange = DbgExchange.CreateByRequest(request);
            }
            catch (ArgumentException)
            {
                chip.Log($"Dropped DBG request {HexString.ToHex(request, "")}.");
                return Array.Empty<byte>();
            }

            switch (exchange)
            {
                case DbgReadExchange read:
                    return DbgReadExchange.CreateResponse(read.Address, chip.ReadReg(read.Address));
                case DbgWriteExchange write:
                    chip.WriteReg(write.Address, write.Value);
                    return DbgWriteExchange.CreateResponse();
                case DbgBurnExchange burn:
                    chip.FastBurn(burn.Data);
                    // The same "\r\nReady\r\n" a write gets.
                    return DbgWriteExchange.CreateResponse();
                case DbgVerifyExchange verify:
                    return DbgExchange.GetBytes($"\r\n{(chip.FastVerify(verify.Data) ? "Pass" : "Fail")}\r\nReady\r\n");
                default:
                    return Array.Empty<byte>();
            }
        }

        static byte[] Cut(List<byte> input, int length)
        {
            var bytes = input.Take(length).ToArray();
            input.RemoveRange(0, length);
            return bytes;
        }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc", SetLastError = true)] static extern nint write(int fd, byte[] buffer, nint count);
    }
}
