/*
 * Lists the tool's commands as enum members. Each member carries one or more ArgumentsVariant
 * attributes, each giving an ordered ParameterId sequence, plus a Names attribute with the
 * upper-case command word and, for most members, a HelpExample line. Many device commands come as
 * a pair of layouts: a long form with Mac, Tpg and SubsystemId between the command word and its
 * own arguments, and a short form without those three. In the examples the port token comes before
 * the command word, except for members whose layouts begin with Command.
 */
using CydaLio.CommandAttributes;

namespace CydaLio
{
    public enum CommandId
    {
        /// <summary>
        /// The long form adds Mac, Tpg and SubsystemId. The example fills it in this order: ua is
        /// the Port, 000000000000 the Mac, 0000 the Tpg, 0040 the SubsystemId, 00010300 the
        /// LeafAddress and 8 the LeafSize.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.LeafAddress, ParameterId.LeafSize)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.LeafAddress, ParameterId.LeafSize)]
        [Names("VCPGET")]
        [HelpExample("CydaLio ua VCPGET 000000000000 0000 0040 00010300 8")]
        VcpGet,

        /// <summary>
        /// The same two layouts as VCPGET plus a trailing LeafParameter. In the example 0003000A is
        /// the LeafAddress, 3 the LeafSize and 002 the LeafParameter.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.LeafAddress, ParameterId.LeafSize, ParameterId.LeafParameter)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.LeafAddress, ParameterId.LeafSize, ParameterId.LeafParameter)]
        [Names("VCPGETP")]
        [HelpExample("CydaLio ua VCPGETP 000000000000 0000 0040 0003000A 3 002")]
        VcpGetP,

        /// <summary>
        /// Takes no LeafSize: the LeafData follows the LeafAddress directly, as C01DC0CAC01A
        /// follows 00000104 in the example.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.LeafAddress, ParameterId.LeafData)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.LeafAddress, ParameterId.LeafData)]
        [Names("VCPSET")]
        [HelpExample("CydaLio u5 VCPSET 000000000000 0000 0040 00000104 C01DC0CAC01A")]
        VcpSet,
        
        /// <summary>
        /// RegAddress is the only argument after the addressing fields. The example reads 80000000
        /// through the long form.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.RegAddress)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.RegAddress)]
        [Names("VCPREADREG")]
        [HelpExample("CydaLio ua VCPREADREG 000000000000 0000 0040 80000000")]
        VcpReadReg,

        /// <summary>
        /// The example uses the short form, so 80002000 is the RegAddress and DEADBEEF the
        /// RegValue, with no Mac, Tpg or SubsystemId.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.RegAddress, ParameterId.RegValue)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.RegAddress, ParameterId.RegValue)]
        [Names("VCPWRITEREG")]
        [HelpExample("CydaLio u5 VCPWRITEREG 80002000 DEADBEEF")]
        VcpWriteReg,

        /// <summary>
        /// The same long and short layouts as the other VCP commands, but here the short form is
        /// listed first. The example uses the long form with LeafData C01DC0CAC01A.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.LeafData)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.LeafData)]
        [Names("VCPEPR")]
        [HelpExample("CydaLio u5 VCPEPR 000000000000 0000 0040 C01DC0CAC01A")]
        VcpEpr,

        /// <summary>
        /// WaitTimeout is the command's only own argument. The example passes 1 after the three
        /// addressing fields.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.WaitTimeout)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.WaitTimeout)]
        [Names("VCPEPRWAIT")]
        [HelpExample("CydaLio u5 VCPEPRWAIT 000000000000 0000 0040 1")]
        VcpEprWait,
        
        /// <summary>
        /// Four layouts: long or short, each with or without a trailing Size. The first token after
        /// the addressing can be a file or a bank, and the example gives a file path.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.FilenameOrBank)]        
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.FilenameOrBank, ParameterId.Size)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.FilenameOrBank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.FilenameOrBank, ParameterId.Size)]
        [Names("VCPERASE")]
        [HelpExample("CydaLio u5 VCPERASE 000000000000 0000 0040 c:\\fw\\basic_sink.hex.ihex")]
        VcpErase,

        /// <summary>
        /// Unlike VCPERASE, the file argument is Filename only and the optional extra is Bank, not
        /// Size. The example ends with bank 1.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.Bank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [Names("VCPERASESMART")]
        [HelpExample("CydaLio u5 VCPERASESMART 000000000000 0000 0040 VS3K-3.1.32.hex 1")]
        VcpEraseSmart,

        /// <summary>
        /// The same four layouts as VCPERASESMART, listed in a different order. The example's
        /// trailing 0 is the Bank.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.Bank)]
        [Names("VCPBURN")]
        [HelpExample("CydaLio u5 VCPBURN 000000000000 0000 0040 c:\\fw\\basic_sink.hex.ihex 0")]
        VcpBurn,

        /// <summary>
        /// Declares exactly the VCPBURN layouts under its own command word.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.Bank)]
        [Names("VCPBURNSMART")]
        [HelpExample("CydaLio u5 VCPBURNSMART 000000000000 0000 0040 c:\\fw\\basic_sink.hex.ihex 0")]
        VcpBurnSmart,

        /// <summary>
        /// Again a Filename with an optional Bank, in long or short form. The example checks
        /// against bank 0.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.Bank)]
        [Names("VCPVERIFY")]
        [HelpExample("CydaLio u5 VCPVERIFY 000000000000 0000 0040 c:\\fw\\basic_sink.hex.ihex 0")]
        VcpVerify,

        /// <summary>
        /// Unlike the burn and verify commands, Bank is required in both layouts. No help example
        /// is given.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.Bank)]
        [Names("VCPDUMP")]
        VcpDump,

        /// <summary>
        /// Compared with VCPDUMP, takes no Bank at all, only the Filename, and likewise has no help
        /// example.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [Names("VCPFULLDUMP")]
        VcpFullDump,

        /// <summary>
        /// Filename only, in long or short form. The example uses the short form with just the port
        /// and the file.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [Names("VCPLOAD")]
        [HelpExample("CydaLio u5 VCPLOAD TX-basic.ihex")]
        VcpLoad,

        /// <summary>
        /// Same layouts as VCPLOAD under a different command word.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename)]
        [Names("IRAMWRITE")]
        [HelpExample("CydaLio u5 IRAMWRITE TX-basic.ihex")]
        IramWrite,

        /// <summary>
        /// DSC commands require InternalPort after Filename in both layouts. The example passes
        /// SubsystemId FFFF rather than the 0040 used in the VCP examples, and 60 as the
        /// InternalPort.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.InternalPort)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.InternalPort)]
        [Names("DSCERASE")]
        [HelpExample("CydaLio u5 DSCERASE 000000000000 0000 FFFF filename.BIN 60")]
        DscErase,

        /// <summary>
        /// DSCBURN and the following DSCVERIFY declare exactly the DSCERASE layouts.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.InternalPort)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.InternalPort)]
        [Names("DSCBURN")]
        [HelpExample("CydaLio u5 DSCBURN 000000000000 0000 FFFF filename.BIN 60")]
        DscBurn,

        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.InternalPort)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Mac, ParameterId.Tpg, ParameterId.SubsystemId, ParameterId.Filename, ParameterId.InternalPort)]
        [Names("DSCVERIFY")]
        [HelpExample("CydaLio u5 DSCVERIFY 000000000000 0000 FFFF filename.BIN 60")]
        DscVerify,

        /// <summary>
        /// The only layout has no addressing fields: ABCDEF in the example is the RawData and 36
        /// the ExpectedResponseLength.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.RawData, ParameterId.ExpectedResponseLength)]
        [Names("RAW")]
        [HelpExample("CydaLio i28 RAW ABCDEF 36")]        
        Raw,

        /// <summary>
        /// The layout lists only Port and Command. The start address and file in the example are
        /// given as -- options, not as positional parameters.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command)]
        [Names("DBGWRITE")]
        [HelpExample("CydaLio u4 DBGWRITE --start-address 0x00ABCDEF --file data.bin")]
        DbgWrite,

        [ArgumentsVariant(ParameterId.Port, ParameterId.Command)]
        [Names("DBGREAD")]
        [HelpExample("CydaLio u4 DBGREAD 0x00ABCDEF")]
        DbgRead,

        /// <summary>
        /// Has no Port: the variant starts with Command, so the example is just the tool name and
        /// the command word.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command)]
        [Names("PORTS")]
        [HelpExample("CydaLio PORTS")]
        Ports,

        /// <summary>
        /// Takes no positional arguments after the command. The two XML files and the report path
        /// are passed with the --original, --changed and --output options.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command)]
        [Names("XMLDIFF")]
        [HelpExample(@"CydaLio XMLDIFF --original c:\valueXml\ValUE_VA6003.xml --changed c:\temp\fixXML\ValUE_VA6003.xml --output c:\temp\fixXML\report.html")]
        XmlDiff,

        /// <summary>
        /// Filename is the script, and no Port precedes the command word.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command, ParameterId.Filename)]
        [Names("RUN")]
        [HelpExample("CydaLio RUN Script.vcs")]
        //Runs the input script
        Run,

        /// <summary>
        /// Command only, with neither a script file nor a port.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command)]
        [Names("RUNAUTO")]
        [HelpExample("CydaLio RUNAUTO")]
        RunAuto,

        /// <summary>
        /// Filename is the generator script. Its inputs follow --args as quoted key=value strings.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command, ParameterId.Filename)]
        [Names("CODEGEN")]
        [HelpExample("CydaLio CODEGEN .\\CodeGenerators\\AphyConfigGenerator.vcs --args \"input=D:\\va7031.ini\" \"output = D:\\va7031.h\"")]
        CodeGen,

        /// <summary>
        /// ServerAddress is the one positional argument. Further settings come through --command
        /// and --args, as the example's set-config call shows.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command, ParameterId.ServerAddress)]
        [Names("SERVER")]
        [HelpExample("CydaLio SERVER tcp://127.0.0.1:11000 --command set-config --args \"log-levels-console=ewidt\" \"ports-descriptions=COM1:COM1_Desc,COM2:COM2_Desc\"")]
        Server,

        /// <summary>
        /// Every input goes through options: --product, --fw-version, quoted pairs after --leaves,
        /// and --output for the resulting file.
        /// </summary>
        [ArgumentsVariant(ParameterId.Command)]
        [Names("UPTCREATE")]
        [HelpExample("CydaLio UPTCREATE --product VS3000 --fw-version 7.1.5 --leaves \"00000105 12345678\" \"00000103 02\" --output new.upt")]
        UptCreate,

        /// <summary>
        /// PayloadId and Payload follow the command word directly. The example sends id 0002 with a
        /// 32-hex-digit payload.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.PayloadId, ParameterId.Payload)]
        [Names("APHY")]
        [HelpExample("CydaLio aphy0 APHY 0002 00000001800000000000000000000000")]
        APhy,

        /// <summary>
        /// Nothing follows the command word, not even a file.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command)]
        [Names("APHYERASE")]
        [HelpExample("CydaLio aphy0 APHYERASE")]
        APhyErase,

        /// <summary>
        /// Bank is optional, and the example omits it.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [Names("APHYBURN")]
        [HelpExample("CydaLio aphy0 APHYBURN va7044_signed_full.hex")]
        APhyBurn,

        /// <summary>
        /// Same layouts as APHYBURN.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename, ParameterId.Bank)]
        [Names("APHYVERIFY")]
        [HelpExample("CydaLio aphy0 APHYVERIFY va7044_signed_full.hex")]
        APhyVerify,

        /// <summary>
        /// Unlike APHYBURN and APHYVERIFY, there is no layout with a Bank.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.Filename)]
        [Names("APHYLOAD")]
        [HelpExample("CydaLio aphy0 APHYLOAD va7044_fwRom.hex")]
        APhyLoad,

        /// <summary>
        /// DeviceAddress comes before RegAddress, with an optional trailing Size. The example's
        /// port is I2C-1 and its device address is 2F-2F.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.DeviceAddress, ParameterId.RegAddress)]
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.DeviceAddress, ParameterId.RegAddress, ParameterId.Size)]
        [Names("ACMPREAD")]
        [HelpExample("CydaLio I2C-1 ACMPREAD 2F-2F 80000000")]
        AcmpRead,

        /// <summary>
        /// One fixed layout with RegValue last. ACMPWRITEVERIFY below declares the same one.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.DeviceAddress, ParameterId.RegAddress, ParameterId.RegValue)]
        [Names("ACMPWRITE")]
        [HelpExample("CydaLio I2C-1 ACMPWRITE 2F-2F 80000F28 AABBCCDD")]
        AcmpWrite,

        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.DeviceAddress, ParameterId.RegAddress, ParameterId.RegValue)]
        [Names("ACMPWRITEVERIFY")]
        [HelpExample("CydaLio I2C-1 ACMPWRITEVERIFY 2F-2F 80000F28 AABBCCDD")]
        AcmpWriteVerify,

        /// <summary>
        /// Takes a Filename instead of register arguments. Its example device address has three
        /// dash-separated parts, 2F-2F-50, where the other ACMP examples have two.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command, ParameterId.DeviceAddress, ParameterId.Filename)]
        [Names("ACMPVERIFY")]
        [HelpExample("CydaLio I2C-1 ACMPVERIFY 2F-2F-50 va7044_signed_full.hex")]
        AcmpVerify,

        /// <summary>
        /// TEST has no help example, unlike most commands here; the port is the ACMP port to test.
        /// </summary>
        [ArgumentsVariant(ParameterId.Port, ParameterId.Command)]
        [Names("TEST")]
        Test
    }
}
