/*
 * Defines the request and response message classes for each server command: get and set config,
 * exchange, firmware logs and their last timestamp, help, and port listing. Requests keep their
 * values in the string-keyed Args of ServerCommandRequest, and their JsonIgnore properties only
 * read and write Args entries. Responses keep their payload in the base Response object, which
 * each constructor sets to the shape it expects: a dictionary, a content class or a string.
 * Firmware log messages and timestamps cross the wire as hex strings with no separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Privito.Common;

namespace Privito.Communication.Server.Commands;

public class GetConfigRequest : ServerCommandRequest
{
    public GetConfigRequest() : this(null) { }

    public GetConfigRequest(Dictionary<string, string> args) : base(ServerCommand.GetConfig, args) { }
}

public class GetConfigResponse : ServerCommandResponse
{
    /// <summary>
    /// Response starts as an empty dictionary, so Config is non-null until something replaces it.
    /// Because the getter uses "as", it yields null if Response holds any other type.
    /// </summary>
    public GetConfigResponse() : base(ServerCommand.GetConfig) => Response = new Dictionary<string, string>();

    [JsonIgnore] public Dictionary<string, string> Config { get => Response as Dictionary<string, string>; set => Response = value; }
}

/// <summary>
/// The ArgumentInfo attributes pair each config key with a sample string value. The keys cover
/// logging, device timeout, UART, I2C, Ethernet, port descriptions and the IPv4 list.
/// </summary>
[ArgumentInfo("log-file", "C:\\Logs\\Log.txt")]
[ArgumentInfo("log-size", "20")]
[ArgumentInfo("log-backups", "5")]
[ArgumentInfo("log-levels-console", "ewi")]
[ArgumentInfo("log-levels-file", "ewidt")]
[ArgumentInfo("device-response-timeout", "500")]
[ArgumentInfo("uart-white-list", "COM1-*,ttyUSB0-10,ttyS0-10")]
[ArgumentInfo("uart-baudrates", "COM1:115200,ttyUSB0:230400")]
[ArgumentInfo("i2c-slaves", "0x28,0x29,0x78")]
[ArgumentInfo("ethernet-enabled", "true")]
[ArgumentInfo("ports-descriptions", "COM1:COM1_Description")]
[ArgumentInfo("ipv4-white-list", "172.23.4.191,172.23.4.195-198")]
public class SetConfigRequest : ServerCommandRequest
{
    public SetConfigRequest() : this(null) { }

    public SetConfigRequest(Dictionary<string, string> args) : base(ServerCommand.SetConfig, args) { }
}

public class SetConfigResponse : ServerCommandResponse
{
    public SetConfigResponse() : base(ServerCommand.SetConfig) => Response = new Dictionary<string, string>();

    [JsonIgnore] public Dictionary<string, string> Config { get => Response as Dictionary<string, string>; set => Response = value; }
}

[ArgumentInfo("port", "COM10")]
[ArgumentInfo("protocol", "vcp")]
[ArgumentInfo("payload", "7E00000000000000000401C100FFFF000000000C0001030000080000")]
public class ExchangeRequest : ServerCommandRequest
{
    /// <summary>
    /// These constants are the Args keys that the properties below read and write.
    /// </summary>
    public const string VERSION = "version";
    public const string PORT = "port";
    public const string PROTOCOL = "protocol";
    public const string PAYLOAD = "payload";
    public const string ERL = "erl";
    public const string RATE = "rate";

    public ExchangeRequest() : this(null) { }

    public ExchangeRequest(Dictionary<string, string> args) : base(ServerCommand.Exchange, args) { }
    /// <summary>
    /// Version, ExpectedResponseLength and Rate check for their key first and return null when it
    /// is absent. Port, Protocol and Payload index Args with no such check.
    /// </summary>
    [JsonIgnore] public string Version { get { if (!Args.ContainsKey(VERSION)) return null; else return Args[VERSION]; } set { Args[VERSION] = value; } }
    [JsonIgnore] public string Port { get => Args[PORT]; set => Args[PORT] = value; }
    [JsonIgnore] public string Protocol { get => Args[PROTOCOL]; set => Args[PROTOCOL] = value; }
    [JsonIgnore] public string Payload { get => Args[PAYLOAD]; set => Args[PAYLOAD] = value; }
    [JsonIgnore] public string ExpectedResponseLength { get { if (!Args.ContainsKey(ERL)) return null; else return Args[ERL]; } set { Args[ERL] = value; } }
    [JsonIgnore] public string Rate { get { if (!Args.ContainsKey(RATE)) return null; else return Args[RATE]; } set { Args[RATE] = value; } }
}

public class ExchangeResponse : ServerCommandResponse
{
    public const string PAYLOAD = "payload";

    public ExchangeResponse() : base(ServerCommand.Exchange) => Response = new Dictionary<string, string>();

    /// <summary>
    /// The payload sits under the "payload" key of the response dictionary created in the
    /// constructor.
    /// </summary>
    public string GetPayload() => (Response as Dictionary<string, string>)[PAYLOAD];

    public void SetPayload(string payload) => (Response as Dictionary<string, string>)[PAYLOAD] = payload;
}

[ArgumentInfo("port", "COM10")]
[ArgumentInfo("timestamp", "8033E1013F420F00")]
public class FwLogsRequest : ServerCommandRequest
{
    public const string PORT = "port";
    public const string TIMESTAMP = "timestamp";
    public FwLogsRequest() : this(null)
    {
    }

    public FwLogsRequest(Dictionary<string, string> args) : base(ServerCommand.FwLogs, args)
    {
    }

    [JsonIgnore] public string Port { get => Args[PORT]; set => Args[PORT] = value; }
    [JsonIgnore] public string Timestamp { get => Args[TIMESTAMP]; set => Args[TIMESTAMP] = value; }
}

public class FwLogsResponse : ServerCommandResponse
{
    public FwLogsResponse() : base(ServerCommand.FwLogs)
        => Response = new FwLogsContent();

    /// <summary>
    /// Each message is serialized to bytes, then written as a hex string with an empty separator.
    /// AddRange appends, so calling Set twice keeps both batches in order.
    /// </summary>
    public void Set(Logger.FirmwareLogMessage[] logs) => (Response as FwLogsContent).Logs.AddRange(logs.Select(x => HexString.ToHex(x.Serialize(), "")).ToArray());

    /// <summary>
    /// This reverses Set: each hex string goes back to bytes and then through
    /// FirmwareLogMessage.Deserialize, in list order.
    /// </summary>
    public Logger.FirmwareLogMessage[] Get() => (Response as FwLogsContent).Logs.Select(x => Logger.FirmwareLogMessage.Deserialize(HexString.ToBytes(x, ""))).ToArray();
}
/// <summary>
/// This is the JSON body of FwLogsResponse, with the hex-encoded messages under "logs".
/// </summary>
public class FwLogsContent
{
    [JsonProperty("logs")]
    public List<string> Logs { get; set; } = new List<string>();
}

[ArgumentInfo("port", "COM10")]
public class FwLogsTimestampRequest : ServerCommandRequest
{
    public const string PORT = "port";
    public FwLogsTimestampRequest() : this(null)
    {
    }

    public FwLogsTimestampRequest(Dictionary<string, string> args) : base(ServerCommand.FwLogsLastTimestamp, args)
    {
    }

    [JsonIgnore] public string Port { get => Args[PORT]; set => Args[PORT] = value; }
}

public class FwLogsTimestampResponse : ServerCommandResponse
{
    public FwLogsTimestampResponse() : base(ServerCommand.FwLogsLastTimestamp)
        => Response = new FwLogsTimestampContent();

    /// <summary>
    /// The timestamp is stored as SerializeTimestamp's bytes in hex, and Get decodes it the same
    /// way. Because of this, both sides must use FirmwareLogMessage for the conversion.
    /// </summary>
    public void Set(DateTime timestamp) => (Response as FwLogsTimestampContent).Timestamp = HexString.ToHex(Logger.FirmwareLogMessage.SerializeTimestamp(timestamp), "");

    public DateTime Get() => Logger.FirmwareLogMessage.DeserializeTimestamp(HexString.ToBytes((Response as FwLogsTimestampContent).Timestamp, ""));
}
public class FwLogsTimestampContent
{
    [JsonProperty("timestamp")]
    public string Timestamp { get; set; }
}

public class HelpCommandRequest : ServerCommandRequest
{
    public const string FORMAT = "format";
    public HelpCommandRequest() : this(null) { }

    public HelpCommandRequest(Dictionary<string, string> args) : base(ServerCommand.Help, args) { }

    /// <summary>
    /// TryGetValue returns null when "format" is absent. There is no setter, so the value can only
    /// come from the args dictionary.
    /// </summary>
    [JsonIgnore] public string Format { get { if (!Args.TryGetValue(FORMAT, out string value)) return null; else return value; } }
}

public class HelpCommandResponse : ServerCommandResponse
{
    public HelpCommandResponse() : base(ServerCommand.Help) => Response = string.Empty;

    public string Get() => Response as string;

    public void Set(string value) => Response = value;
}

public abstract class PortsRequest : ServerCommandRequest
{
    public const string TYPE = "type";
    public const string I2C_SLAVES = "i2c-slaves";
    public PortsRequest() : this(null) { }

    public PortsRequest(Dictionary<string, string> args) : base(ServerCommand.Ports, args) { }

    [JsonIgnore]
    public InterfaceType Type
    {
        // The getter parses case-insensitively, so "uart", "UART" and the setter's own "Uart" all
        // give InterfaceType.Uart. An unparsable value throws from Enum.Parse.
        get => (InterfaceType)Enum.Parse(typeof(InterfaceType), Args[TYPE], true);
        set => Args[TYPE] = value.ToString();
    }

    /// <summary>
    /// This picks the concrete request from the "type" entry alone. A missing key or an unparsable
    /// value throws ArgumentException, and the parse ignores case, so "Ethernet" and "ethernet"
    /// both work. Each subclass is built through its parameterless constructor, which sets Type
    /// itself. A value that parses but is not one of the five cases reaches the default branch and
    /// throws.
    /// </summary>
    public static PortsRequest Create(Dictionary<string, string> args)
    {
        if (!args.ContainsKey(TYPE)) throw new ArgumentException($"The argument '{TYPE}' must be presented in request");
        if (!Enum.TryParse(args[TYPE].ToString(), true, out InterfaceType interfaceType))
            throw new ArgumentException($"The argument '{TYPE}' can not be parsed: {args[TYPE]}");
        switch (interfaceType)
        {
            case InterfaceType.Uart: return new UartPortsRequest();
            case InterfaceType.I2c: return new I2cPortsRequest();
            case InterfaceType.Hid: return new HidPortsRequest();
            case InterfaceType.Ethernet: return new EthernetPortsRequest();
            case InterfaceType.Acmp: return new AcmpPortsRequest();
            default: throw new ArgumentException($"The requested interface type - '{args[TYPE]}' is not supported");
        }
    }
}

[ArgumentInfo("type", "uart")]
public class UartPortsRequest : PortsRequest
{
    public UartPortsRequest() => Type = InterfaceType.Uart;
}

[ArgumentInfo("type", "i2c")]
public class I2cPortsRequest : PortsRequest
{
    public I2cPortsRequest()
    {
        Type = InterfaceType.I2c;
        // A new I2C request always starts with this slave address list in Args, which is the same
        // sample string that SetConfigRequest lists for i2c-slaves.
        Args[I2C_SLAVES] = "0x28,0x29,0x78";
    }
}

[ArgumentInfo("type", "hid")]
public class HidPortsRequest : PortsRequest
{
    public HidPortsRequest() => Type = InterfaceType.Hid;
}

[ArgumentInfo("type", "ethernet")]
public class EthernetPortsRequest : PortsRequest
{
    public EthernetPortsRequest() => Type = InterfaceType.Ethernet;
}

[ArgumentInfo("type", "acmp")]
public class AcmpPortsRequest : PortsRequest
{
    public AcmpPortsRequest() => Type = InterfaceType.Acmp;
}
