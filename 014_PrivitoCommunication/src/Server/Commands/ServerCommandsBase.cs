/*
 * Defines the JSON messages exchanged with the server and the text framing around them. Outgoing
 * commands serialize with the command enum written as its name. Incoming requests first pass
 * through ServerCommandFrame, which turns JSON into XML to flatten the args into strings, and then
 * ServerCommandRequest.Parse picks the request subclass from the command. Responses carry a
 * free-form Response object and an optional error list, and ServerCommandContainer adds or finds
 * the <EOM> tag that ends each message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.Utils;
using Newtonsoft.Json;


namespace Privito.Communication.Server.Commands
{
    public class PortsResponse : ServerCommandResponse
    {
        public PortsResponse() : base(ServerCommand.Ports)
        {
            // Response starts as an empty PortsContent so the Names and Descriptions setters can
            // append to it straight away.
            Response = new PortsContent();
        }

        /// <summary>
        /// Content is null whenever Response holds anything other than a PortsContent.
        /// </summary>
        [JsonIgnore] public PortsContent Content => (Response as PortsContent);

        [JsonIgnore]
        public string[] Names
        {
            // Setting Names appends to the existing list instead of replacing it, and a null array
            // adds nothing; Descriptions behaves the same way.
            set => Content.Ports.AddRange(value ?? new string[0]);
            get => Content.Ports.ToArray();
        }

        [JsonIgnore]
        public PortDescription[] Descriptions
        {
            set => Content.Descriptions.AddRange(value ?? new PortDescription[0]);
            get => Content.Descriptions.ToArray();
        }

        public IEnumerable<PortInfo> Get()
        {
            // Each name is paired with the description of the first entry that has the same Name,
            // or with null when none matches; e.g. names ["COM3"] with no descriptions give one
            // PortInfo with a null description.
            return Names.Select(name => new PortInfo(name, Descriptions.FirstOrDefault(x => x.Name == name)?.Description));
        }
    }

    public class PortsContent
    {
        [JsonProperty("ports")] public List<string> Ports { get; set; } = new List<string>();

        [JsonProperty("descriptions")] public List<PortDescription> Descriptions { get; set; } = new List<PortDescription>();
    }

    public class PortDescription
    {
        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("description")] public string Description { get; set; }
    }



    // Base classes

    public class ServerCommandBase
    {
        public ServerCommandBase(ServerCommand command)
        {
            Command = command;
        }

        [JsonProperty("command")]
        public ServerCommand Command { get; protected set; }

        public static TPayload Parse<TPayload>(string data) where TPayload : ServerCommandBase, new()
        {
            // Parsing uses Newtonsoft's default settings, with no StringEnumConverter passed.
            return JsonConvert.DeserializeObject<TPayload>(data);
        }

        /// <summary>
        /// The wire form: the command as its EnumMember name, e.g. {"command":"ports","args":{...}}.
        /// </summary>
        public string ToJson(bool withIndents)
        {
            // StringEnumConverter writes the command enum as its name instead of its number.
            return JsonConvert.SerializeObject(this, withIndents ? Formatting.Indented : Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
        }
    }

    public class ServerCommandFrame
    {
        public ServerCommandFrame(string command, Dictionary<string, string> args)
        {
            Command = command;
            Args = args;
        }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("args")]
        public Dictionary<string, string> Args { get; set; }

        public string ToJson(bool withIndents)
        {
            return JsonConvert.SerializeObject(this, withIndents ? Formatting.Indented : Formatting.None);
        }

        public static ServerCommandFrame FromJson(string json)
        {
            // Replacement of Json -> Xml functionality of newtonsoft lib to de-serialize advanced <portInfo> structure
            // https://www.newtonsoft.com/json/help/html/ConvertingJSONandXML.htm
            var doc = JsonConvert.DeserializeXNode(json, "root");

            // A missing command element gives an empty string, which ServerCommandRequest.Parse
            // then tries to map to a ServerCommand.
            var command = doc.Root.Element("command")?.Value ?? string.Empty;

            var args = new Dictionary<string, string>();
            var argsElements = doc.Root.Element("args")?.Elements() ?? Enumerable.Empty<System.Xml.Linq.XElement>();
            foreach (var arg in argsElements)
            {
                var key = arg.Name.ToString();
                if (args.ContainsKey(key))
                {
                    // In the XML form a JSON array turns into repeated elements with the same
                    // name, so their values are joined with commas, e.g. {"ports":["COM1","COM2"]}
                    // gives "COM1,COM2".
                    args[key] = args[key] + "," + arg.Value;
                }
                else
                {
                    args[key] = arg.Value;
                }
            }

            return new ServerCommandFrame(command, args);
        }
    }

    public class ServerCommandRequest : ServerCommandBase
    {
        public ServerCommandRequest(ServerCommand command)
            : this(command, null)
        {
        }

        public ServerCommandRequest(ServerCommand command, Dictionary<string, string> args) : base(command)
        {
            Args = args ?? new Dictionary<string, string>();
        }

        [JsonProperty("args")]
        public Dictionary<string, string> Args { get; set; }

        public static ServerCommandRequest Parse(string json)
        {
            ServerCommandFrame data = ServerCommandFrame.FromJson(json);

            // The command text is wrapped in quotes so Newtonsoft reads it as a JSON string and
            // maps it to the enum member by name.
            var command = JsonConvert.DeserializeObject<ServerCommand>("\"" + data.Command + "\"");

            switch (command)
            {
                case ServerCommand.Help:
                    return new HelpCommandRequest(data.Args);
                case ServerCommand.GetStatistics:
                    return new GetStatisticsRequest(data.Args);
                case ServerCommand.GetConfig:
                    return new GetConfigRequest(data.Args);
                case ServerCommand.SetConfig:
                    return new SetConfigRequest(data.Args);
                case ServerCommand.Ports:
                    // Ports requests come from the PortsRequest.Create factory instead of a
                    // constructor.
                    return PortsRequest.Create(data.Args);
                case ServerCommand.Exchange:
                    return new ExchangeRequest(data.Args);
                case ServerCommand.FwLogsLastTimestamp:
                    return new FwLogsTimestampRequest(data.Args);
                case ServerCommand.FwLogs:
                    return new FwLogsRequest(data.Args);
                default:
                    // A command that maps to an enum value but has no case here throws with the
                    // command in the message.
                    throw new Exception($"Unsupported command: {command}");
            }
        }
    }

    public class ServerCommandResponse : ServerCommandBase
    {
        public ServerCommandResponse(ServerCommand command) : base(command)
        {
        }

        [JsonProperty("response")]
        public object Response { get; set; }

        [JsonProperty("errors")]
        public List<string> Errors { get; set; }

        public void AddError(string error)
        {
            if (Errors == null)
            {
                // The list is created on the first error, so a null Errors means the response has
                // none.
                Errors = new List<string>();
            }

            Errors.Add(error);
        }

        public void Validate()
        {
            if (Errors != null)
            {
                // All errors are joined with "; ", e.g. "a" and "b" give "...Errors - 'a; b'".
                throw new Exception("Server Response Contains Errors - '" + string.Join("; ", Errors) + "'");
            }
        }

        public static ServerCommandResponse Parse(string json)
        {
            var response = JsonConvert.DeserializeObject<ServerCommandResponse>(json);
            return response;
        }
    }

    public class ServerCommandContainer
    {
        public const string END_OF_MESSAGE = "<EOM>";

        public string Payload { get; set; }

        public ServerCommandContainer(string payload)
        {
            Payload = payload;
        }

        public byte[] ToBytes()
        {
            var result = new List<byte>();

            // A null payload still gives a valid message that holds only the UTF-8 encoded tag.
            result.AddRange(System.Text.Encoding.UTF8.GetBytes(Payload ?? string.Empty));
            result.AddRange(System.Text.Encoding.UTF8.GetBytes(END_OF_MESSAGE));

            return result.ToArray();
        }

        public static ServerCommandContainer Parse(string data)
        {
            // Lazy match takes only the first message; for "a<EOM>b<EOM>" the result is "a" and
            // the rest is dropped. Singleline lets "." cross newlines, so a payload containing one
            // is matched from its start.
            const string pattern = "(?<message>.*?)" + END_OF_MESSAGE;
            var regex = System.Text.RegularExpressions.Regex.Match(data, pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
            if(regex.Success)
            {
                return new ServerCommandContainer(regex.Groups["message"].Value);
            }

            // Text that has no tag yet, such as a partly received message, throws
            // ArgumentException instead of returning a partial payload.
            throw new ArgumentException("The end of message tag '<EOM>' is not exist");
        }
    }
}
