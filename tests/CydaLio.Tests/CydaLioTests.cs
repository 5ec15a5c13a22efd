/*
 * Runs CydaLioApp in this process against simulated chips, an I2C simulator, scripts, XML
 * databases and TordeNo servers, checking each exit code and the console text. ChipSimFixture
 * starts a simulator process and links its port as a free /dev/ttyUSB<n>; APhyFifoChipFixture adds
 * a second, erased chip and points the native variable at it. Run swaps the console writers for
 * one StringWriter around each call, and RunAPhy clears the static APhy transports afterwards so
 * the next run opens them again. Server tests isolate the configuration through environment
 * variables and either host TordeNo in this process or let CydaLio start it from TordeNo's build
 * output.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using CydaLio;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication.APhyApp;
using Privito.Communication.Server;
using Privito.Images;
using Privito.Programming.Tests;
using Tests.Shared;
using TordeNo.Config;
using TordeNo.Core;
using TordeNo.Tcp;

namespace CydaLio.Tests
{
    /// <summary>
    /// The stand-in chip (stubs/ChipSim) with the four-bank VS6320 flash, linked as a free
    /// /dev/ttyUSB&lt;n&gt; so that CydaLio's port argument "ttyusb&lt;n&gt;" names it.
    /// </summary>
    public class ChipSimFixture : IDisposable
    {
        /// <summary>
        /// Owns the simulator process; Dispose ends it after the link that points to it has been
        /// removed.
        /// </summary>
        private readonly ChipSimProcess _sim;
        private readonly string _link;

        public ChipSimFixture() : this("--flash", Vs6320Images.FourBankHex())
        {
        }

        protected ChipSimFixture(params string[] options)
        {
            _sim = new ChipSimProcess(options);
            // Tries 60 through 99 and takes the first name with neither a file nor a symlink; the
            // LinkTarget test also rules out a dangling link, for which Exists is false. First
            // throws if all forty are taken.
            var number = Enumerable.Range(60, 40).First(i => new FileInfo($"/dev/ttyUSB{i}") is var f && !f.Exists && f.LinkTarget == null);
            _link = $"/dev/ttyUSB{number}";
            // Creating the link needs write access to /dev; the link points to the simulator's own
            // port under /dev.
            File.CreateSymbolicLink(_link, "/dev/" + _sim.PortName);
            // The port argument is the lower-case form: number 60 gives link /dev/ttyUSB60 and
            // Port "ttyusb60".
            Port = $"ttyusb{number}";
        }

        public string Port { get; }

        public string Link => _link;

        public void Dispose()
        {
            File.Delete(_link);
            _sim.Dispose();
        }
    }

    /// <summary>
    /// A second stand-in chip with an erased flash, which the APhy SDK stand-in hands the FIFO's
    /// VCP requests to (VALENS_APHY_CHIP_TTY, read by the native library, so set natively).
    /// </summary>
    public sealed class APhyFifoChipFixture : ChipSimFixture
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        public APhyFifoChipFixture() : base(Array.Empty<string>())
        {
            // Passing 1 replaces any earlier value, so the native library reads this fixture's
            // link.
            setenv("VALENS_APHY_CHIP_TTY", Link, 1);
        }
    }

    // One class: CydaLio keeps its settings and the console in process-wide state, so the runs go in turn.
    public class CydaLioTests : IClassFixture<ChipSimFixture>, IClassFixture<APhyFifoChipFixture>
    {
        private readonly string _port;
        private readonly string _fifoPort;

        /// <summary>
        /// xUnit creates each class fixture once and hands the same instances to every test in the
        /// class.
        /// </summary>
        public CydaLioTests(ChipSimFixture chip, APhyFifoChipFixture fifoChip)
        {
            _port = chip.Port;
            _fifoPort = fifoChip.Port;
        }

        /// <summary>
        /// Standard output and error go to one writer, so the text keeps the order it was printed
        /// in; the finally block puts both writers back even if CydaLioApp throws.
        /// </summary>
        private static (int Code, string Output) Run(params string[] args)
        {
            var (output, error) = (Console.Out, Console.Error);
            var text = new StringWriter();
            Console.SetOut(text);
            Console.SetError(text);
            try
            {
                return (new CydaLioApp().Run(args), text.ToString());
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
        }

        private static string TempFile(string name, string content = null)
        {
            // Each call gets its own temp folder, so the same name can be used twice, as the two
            // VS6320.xml files in XmlDiffWritesTxtReport are.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            // Without content no file is created; the path is left for CydaLio to write as output.
            if (content != null)
            {
                File.WriteAllText(path, content);
            }

            return path;
        }

        [Fact]
        public void HelpIsPrintedForNoArgumentsHelpOptionAndWrongArgumentCount()
        {
            var none = Run();
            Assert.Equal(CydaLioApp.RetCodeFailure, none.Code);
            Assert.Contains("Usage: CydaLio", none.Output);

            Assert.Contains("VCPGET", Run("--help").Output);

            // VCPGET given only one argument after it is a count error, which prints the parse
            // error followed by the usage.
            var wrongCount = Run("u1", "VCPGET", "00010300");
            Assert.Equal(CydaLioApp.RetCodeFailure, wrongCount.Code);
            Assert.Contains("Command line argument parsing error", wrongCount.Output);
            Assert.Contains("Usage: CydaLio", wrongCount.Output);
        }

        [Fact]
        public void VcpLeafSetThenGet()
        {
            var set = Run(_port, "VCPSET", "00000104", "C01DC0CAC01A");
            Assert.Equal(0, set.Code);
            // VCP code 00, "00", HIF code CommandReady, no payload
            Assert.Contains("00000064" + Environment.NewLine, set.Output);

            // Reads six bytes of the leaf just set; the expected output is the status 00000064
            // followed by the six bytes written.
            var get = Run(_port, "VCPGET", "000000000000", "0000", "0040", "00000104", "6");
            Assert.Equal(0, get.Code);
            Assert.Contains("00000064C01DC0CAC01A", get.Output);
        }

        [Fact]
        public void BurnAndVerifyGoToTheBankGiven()
        {
            // A firmware image for bank 3; the bank given on the command line decides where it goes.
            var hex = TempFile("fw.hex");
            Vs6320Images.Firmware(3).Storage.Save(hex);

            Assert.Equal(0, Run(_port, "VCPBURN", hex, "3").Code);
            Assert.Equal(0, Run(_port, "VCPVERIFY", hex, "3").Code);

            // The burn went only to bank 3, so comparing the same image against bank 1 must fail.
            var other = Run(_port, "VCPVERIFY", hex, "1");
            Assert.Equal(CydaLioApp.RetCodeFailure, other.Code);
            Assert.Contains("Verify failed", other.Output);
        }

        [Fact]
        public void DumpWithoutBankSizeTakesTheSizeTheChipReports()
        {
            var dump = TempFile("out.hex");

            // Without a bank size argument, CydaLio uses the size the chip reports for bank 3.
            Assert.Equal(0, Run(_port, "VCPDUMP", dump, "3").Code);

            // Written big-endian: read back through the same byte order, the bank's 0x1000 bytes.
            var storage = new ImageStorageAdapter(ImageIhexStorage.Load(dump), 0xFFFF, ImageStorageByteOrder.BigEndian);
            foreach (var block in Vs6320Images.Firmware(3).Storage.GetBlocks())
            {
                // Each block of the bank 3 image must appear at its own address in the dump.
                Assert.Equal(block.Data, storage.GetData(block.Address, (uint)block.Data.Length));
            }

            Assert.Equal(0x1000, storage.GetBlocks().Sum(x => x.Data.Length));
        }

        [Fact]
        public void DbgWriteThenRead()
        {
            Assert.Equal(0, Run(_port, "DBGWRITE", "80002004", "12345678").Code);

            var read = Run(_port, "DBGREAD", "80002004");
            Assert.Equal(0, read.Code);
            Assert.Contains("0x12345678", read.Output);
        }

        [Fact]
        public void AcmpWriteThenRead()
        {
            // The APhy SDK stand-in answers at 0x28 on /dev/i2c-1.
            var write = Run("I2C-1", "ACMPWRITE", "28-28", "80000F28", "AABBCCDD");
            Assert.Equal(0, write.Code);
            Assert.Contains(AcmpExchangeFeature.RESULT_SUCCESS, write.Output);

            var read = Run("I2C-1", "ACMPREAD", "28-28", "80000F28");
            Assert.Equal(0, read.Code);
            Assert.Contains("AABBCCDD", read.Output);

            // Nothing answers at 0x2F, so the read fails with the failure text.
            var absent = Run("I2C-1", "ACMPREAD", "2F-2F", "80000F28");
            Assert.Equal(CydaLioApp.RetCodeFailure, absent.Code);
            Assert.Contains(AcmpExchangeFeature.RESULT_FAIL, absent.Output);
        }

        [Fact]
        public void AcmpTestDiscoversTheChipThenWritesAndReadsBack()
        {
            var test = Run("I2C-1", "TEST", "--args", "2");
            Assert.Equal(0, test.Code);
            Assert.Contains("Iteration 2/2", test.Output);
            // Splitting on "SUCCESS" yields one more piece than there are matches, so this asserts
            // exactly two, one per iteration.
            Assert.Equal(2, test.Output.Split("SUCCESS").Length - 1);
        }

        [Fact]
        public void AcmpVerifyComparesTheEeprom()
        {
            // The stand-in's EEPROM starts erased.
            var erased = TempFile("erased.hex");
            // 600 bytes of 0xFF from address 0 match the erased EEPROM.
            HexImage(i => 0xFF).Save(erased);
            Assert.Equal(0, Run("I2C-1", "ACMPVERIFY", "28-28-50", erased).Code);

            var other = TempFile("other.hex");
            // The cast keeps the low byte, so the 600 bytes count 0 to 255 and repeat, which
            // differs from an erased EEPROM.
            HexImage(i => (byte)i).Save(other);
            var failed = Run("I2C-1", "ACMPVERIFY", "28-28-50", other);
            Assert.Equal(CydaLioApp.RetCodeFailure, failed.Code);
            Assert.Contains("Verify failed", failed.Output);
        }

        [Fact]
        public void APhyBurnVerifyAndEraseGoThroughTheAppFifo()
        {
            // Read version, type Fw: the running firmware's version as text.
            Assert.Contains(HexString.ToHex(System.Text.Encoding.ASCII.GetBytes("1.2.3\0"), ""), RunAPhy("aphy0", "APHY", "0002", "04").Output);

            var hex = TempFile("va7044.hex");
            HexImage(i => (byte)(0x3C ^ i)).Save(hex);
            Assert.Equal(0, RunAPhy("aphy0", "APHYBURN", hex).Code);
            Assert.Equal(0, RunAPhy("aphy0", "APHYVERIFY", hex).Code);

            // After the erase, the image burnt above no longer matches, so the verify must fail.
            Assert.Equal(0, RunAPhy("aphy0", "APHYERASE").Code);
            var erased = RunAPhy("aphy0", "APHYVERIFY", hex);
            Assert.Equal(CydaLioApp.RetCodeFailure, erased.Code);
            Assert.Contains("Verify failed", erased.Output);
        }

        [Fact]
        public void APhyLoadWritesTheImageToIramThenRunsIt()
        {
            var hex = TempFile("va7044.hex");
            HexImage(i => (byte)i).Save(hex);

            Assert.Equal(0, RunAPhy("aphy0", "APHYLOAD", hex).Code);

            // The chip behind the FIFO keeps the IRAM leaf's last request: activate (opcode 2).
            Assert.Contains("0000006402", Run(_fifoPort, "VCPGET", "000000000000", "0000", "0040", "00010E00", "1").Output);
        }

        /// <summary>
        /// CydaLio runs one command per process; its app transports (one per port, static) would
        /// outlive the port a run closes, so each run here ends them as the process end would.
        /// </summary>
        private static (int Code, string Output) RunAPhy(params string[] args)
        {
            // The transports are cleared in finally, so they are cleared even when the run throws.
            try
            {
                return Run(args);
            }
            finally
            {
                APhyAppTransport.Clear();
            }
        }

        private static ImageIhexStorage HexImage(Func<int, byte> value)
        {
            var storage = new ImageIhexStorage();
            // value receives indices 0 through 599 and its results are stored from address 0.
            storage.SetData(0, Enumerable.Range(0, 600).Select(value).ToArray());
            return storage;
        }

        [Fact]
        public void RunReturnsTheScriptsValueAsExitCode()
        {
            // The script adds one to its first argument, so "41" must come back as exit code 42.
            var script = TempFile("Script.vcs", "public class S { public static int Main(string[] args) { return int.Parse(args[0]) + 1; } }");

            Assert.Equal(42, Run("RUN", script, "--args", "41").Code);
        }

        [Fact]
        public void CodeGenMatchesTrimmedNamesToTheMainOverloadThatTakesThem()
        {
            // The argument "output = <path>" trimmed names only output, which the first overload
            // takes with suffix left at "!"; the second needs times as well, so it is not called
            // and the file reads "generated!".
            var script = TempFile("Gen6.vcs", @"public class Gen6 {
    public static void Main(string output, string suffix = ""!"") { System.IO.File.WriteAllText(output, ""generated"" + suffix); }
    public static void Main(string output, int times) { }
}");
            var output = TempFile("va7031.h");

            Assert.Equal(0, Run("CODEGEN", script, "--args", "output = " + output).Code);
            Assert.Equal("generated!", File.ReadAllText(output));
        }

        private static string Leaf(string address, string name, int size) => $@"<Leaf>
    <Branch>System</Branch><Category>Info</Category><LeafName>{name}</LeafName><Address>{address}</Address>
    <Type>Integer</Type><Size>{size}</Size><DefValue>0</DefValue><Value><Min>0</Min><Max>100</Max></Value>
    <BU>No</BU><LocalPermission>RW</LocalPermission><RemotePermission>RO</RemotePermission><Role>User</Role>
    <Chip><VS6320>true</VS6320></Chip><Side><TX>true</TX><RX>true</RX></Side><FW><MinVer></MinVer><MaxVer></MaxVer></FW><Info>test</Info>
  </Leaf>";

        private static string Database(string version, params string[] leaves) =>
            $"<PRIVITO version=\"{version}\" maxfwver=\"0.0.0\" name=\"VS6320\">{string.Concat(leaves)}</PRIVITO>";

        [Fact]
        public void XmlDiffWritesTxtReport()
        {
            var original = TempFile("VS6320.xml", Database("1.0.0", Leaf("0.1.3.0", "A", 4), Leaf("0.1.3.1", "B", 4)));
            var changed = TempFile("VS6320.xml", Database("1.1.0", Leaf("0.1.3.0", "A", 8), Leaf("0.1.3.2", "C", 4)));
            var report = TempFile("report.txt");

            Assert.Equal(0, Run("XMLDIFF", "--original", original, "--changed", changed, "--output", report).Code);

            var text = File.ReadAllText(report);
            Assert.Contains("1.0.0 --> 1.1.0", text);
            Assert.Contains("Leaf 0.1.3.1 System.Info.B", text);
            Assert.Contains("Leaf 0.1.3.2 System.Info.C", text);
            Assert.Contains("'Size' changed from '4' to '8'", text);
        }

        [Fact]
        public void UptCreateWritesTheLeavesGiven()
        {
            var database = TempFile("VS6320.xml", Database("7.1.5", Leaf("0.0.1.5", "A", 4)));
            var upt = TempFile("new.upt");

            // One leaf is given, so the header counts 1 and the payload carries 0000002A; product
            // VS6320TX must come back as chip VS6320, side TX.
            var created = Run("UPTCREATE", "--product", "VS6320TX", "--fw-version", "7.1.5", "--leaves", "00000105 0000002A", "--output", upt, "--database", database);
            Assert.Equal(0, created.Code);

            var image = Assert.IsAssignableFrom<UptImage>(Image.Load(upt));
            Assert.Equal(ChipType.VS6320, image.Chip);
            Assert.Equal(ChipSide.TX, image.Side);
            Assert.Equal(new FirmwareVersion(7, 1, 5), image.Version);
            Assert.Equal(1u, image.Header.LeavesCount);
            Assert.Contains("0000002A", HexString.ToHex(image.GetPayload(), ""));
        }

        [Theory]
        [InlineData("tcp:10.0.0.5:12000/u3", "tcp://10.0.0.5:12000/COM3")]
        [InlineData("tcp:10.0.0.5/u3", "tcp://10.0.0.5:11000/COM3")]
        public void ShortServerPortTakesTheTcpPrefix(string argument, string portName)
        {
            // Without a port the address gets 11000, and u3 becomes COM3.
            Assert.Equal(portName, new ServerPortContext(argument).MakePortName());
        }

        [Fact]
        public void ServerCommandsReachTordeNo()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
            // Port 0 lets the system pick a free port; the listener is stopped at once so TordeNo
            // can bind the same address.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = $"tcp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();

            TordeNo.Bootstrapper.Boot(new ConfigFrame { Address = address, MultiInstance = true });
            var host = new Host(TordeNo.Bootstrapper.GetConfigProvider());
            var server = new TcpServer(TordeNo.Bootstrapper.GetConfigProvider(), host);
            // Listening must start before Run, or the SERVER commands below have nothing to
            // connect to.
            Assert.True(server.TryStartListen());
            server.Run();
            try
            {
                // The value set in this run must be returned by the get-config run that follows.
                Assert.Equal(0, Run("SERVER", address, "--command", "set-config", "--args", "device-response-timeout=900").Code);

                var config = Run("SERVER", address, "--command", "get-config");
                Assert.Equal(0, config.Code);
                Assert.Contains($"\"address\": \"{address}\"", config.Output);
                Assert.Contains("\"device-response-timeout\": \"900\"", config.Output);
            }
            finally
            {
                // The server is stopped and awaited before the host closes its ports.
                server.StopAndWaitForFinished();
                host.ClosePorts();
            }
        }

        [Fact]
        public void FirstCommandOnALocalServerPortStartsTordeNoAndGoesThrough()
        {
            // CydaLio starts ./TordeNo from the current folder: here TordeNo's build output, as README says.
            var output = new DirectoryInfo(AppContext.BaseDirectory);
            // Five levels above this output folder sits the folder holding 019_TordeNo; the last
            // two names are reused, so .../bin/<configuration>/<framework> maps to
            // 019_TordeNo/bin/<configuration>/<framework>.
            var tordeNo = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "019_TordeNo", "bin", output.Parent.Name, output.Name);
            // Its configuration and its pipe (a socket in the temp folder) private here, so no other TordeNo answers.
            var home = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Environment.SetEnvironmentVariable("TMPDIR", home);
            var folder = Directory.GetCurrentDirectory();
            // CydaLio looks for TordeNo in the current folder; the previous folder is restored in
            // finally.
            Directory.SetCurrentDirectory(tordeNo);
            // This chip is separate from the class fixture and is disposed when the method
            // returns, after the finally block.
            using var chip = new ChipSimFixture();
            try
            {
                // The port part is the link's file name, such as ttyUSB60, reached through the
                // local server at 11000, which this first command has to start.
                var first = Run($"tcp://127.0.0.1:11000/{Path.GetFileName(chip.Link)}", "VCPGET", "000000000000", "0000", "0040", "00010300", "8");
                Assert.Equal(0, first.Code);
                Assert.Contains("00000064", first.Output);
            }
            finally
            {
                // Stops the TordeNo that the command started, so no server outlives the test.
                ServerUtils.TryStopLocal();
                Directory.SetCurrentDirectory(folder);
            }
        }
    }
}
