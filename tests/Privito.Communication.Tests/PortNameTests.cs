/*
 * Checks that each port name form is parsed to its own class, printed in canonical form and read
 * back to an equal name. It also checks that malformed names are refused by both entry points and
 * that parts such as bus, slave and remote port come from the text.
 */
using System;
using Privito.Communication;

namespace Privito.Communication.Tests;

public class PortNameTests
{
    /// <summary>
    /// Each row gives the input text, the expected class, the printed form and the interface it
    /// maps to.
    /// </summary>
    [Theory]
    [InlineData("com12", typeof(UartPortName), "COM12", InterfaceType.Uart)]
    [InlineData("/dev/ttyS1", typeof(UartPortName), "ttyS1", InterfaceType.Uart)]
    [InlineData("i2c-7f3a-0x28", typeof(I2cPortName), "I2C-7F3A-0x28", InterfaceType.I2c)]
    [InlineData("I2C-1", typeof(AcmpPortName), "I2C-1", InterfaceType.Acmp)]
    [InlineData("APHYHOST:ttyUSB0:1:/usr/bin/aphy_host", typeof(AcmpOverTerminalAPhyHostPortName), "APHYHOST:ttyUSB0:1:/usr/bin/aphy_host", InterfaceType.Acmp)]
    [InlineData("HID:hn0zu", typeof(HidPortName), "HID:hn0zu", InterfaceType.Hid)]
    [InlineData("eth-00155d010203-ffffffffffff", typeof(EthernetPortName), "ETH-00155D010203-FFFFFFFFFFFF", InterfaceType.Ethernet)]
    [InlineData("aphy://root@10.0.0.5:20102", typeof(APhyAppPortName), "aphy://root@10.0.0.5:20102", InterfaceType.APhyApp)]
    [InlineData("aphy://127.0.0.1", typeof(APhyAppPortName), "aphy://127.0.0.1", InterfaceType.APhyApp)]
    [InlineData("aphy0", typeof(APhyAppSingleSocketPortName), "aphy0", InterfaceType.APhyApp)]
    [InlineData("aphy2@10.0.0.7:3000", typeof(APhyAppSingleSocketPortName), "aphy2@10.0.0.7:3000", InterfaceType.APhyApp)]
    [InlineData("tcp://127.0.0.1:11000/com3", typeof(ServerPortName), "tcp://127.0.0.1:11000/COM3", InterfaceType.Uart)]
    [InlineData("https://share.local:5002/0123456789abcdef0123456789abcdef/I2C-1", typeof(SharePortName), "https://share.local:5002/0123456789ABCDEF0123456789ABCDEF/I2C-1", InterfaceType.Acmp)]
    public void EveryKindParsesAndPrintsBack(string text, Type kind, string canonical, InterfaceType type)
    {
        // Canonical forms upper-case COM, I2C, ETH and hex digits, but leave aphy and URL hosts as
        // written.
        var name = PortName.Create(text);

        Assert.IsType(kind, name);
        Assert.Equal(canonical, name.ToString());
        Assert.Equal(type, name.Interface);
        // The printed form is read back to an equal name.
        Assert.Equal(name, PortName.Create(name.ToString()));
    }

    [Theory]
    [InlineData("")]
    [InlineData("COMX")]
    [InlineData("aphy1")]
    [InlineData("tcp://127.0.0.1/COM3")]
    [InlineData("tcp://127.0.0.1:11000/bogus")]
    public void BadNameIsRefused(string text)
    {
        // The same text must fail both ways: TryCreate returns false, and Create throws
        // ArgumentException.
        Assert.False(PortName.TryCreate(text, out _));
        Assert.Throws<ArgumentException>(() => PortName.Create(text));
    }

    [Fact]
    public void FieldsComeFromTheText()
    {
        var i2c = new I2cPortName("I2C-7F3A-0x28");
        // The bus id is read as hex, so 7F3A is 0x7F3A.
        Assert.Equal(0x7F3A, i2c.BusId);
        Assert.Equal(0x28, i2c.SlaveAddress);

        var single = new APhyAppSingleSocketPortName("aphy3");
        Assert.Equal(APhy.CyletraProcIdEnum.PROC_VA7031_1, single.Process);
        // For "aphy3" the process and port 20103 both follow from the digit.
        Assert.Equal(20103, single.Port);

        var server = (ServerPortName)PortName.Create("tcp://127.0.0.1:11000/I2C-7F3A-0x28");
        Assert.True(server.IsServer);
        // The remote part of a tcp name equals the same name parsed on its own.
        Assert.Equal(i2c, server.RemotePort);
    }
}
