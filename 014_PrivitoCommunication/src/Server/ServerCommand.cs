/*
 * Names the server request kinds. Each EnumMember Value is the text a data-contract or enum-string
 * serializer writes and reads in place of the C# name.
 */
using System.Runtime.Serialization;

namespace Privito.Communication.Server
{
    public enum ServerCommand
    {
        [EnumMember(Value = "ports")]
        Ports,

        [EnumMember(Value = "exchange")]
        Exchange,

        [EnumMember(Value = "fwlogs-lasttimestamp")]
        FwLogsLastTimestamp,

        [EnumMember(Value = "fwlogs")]
        FwLogs,

        [EnumMember(Value = "get-statistics")]
        GetStatistics,

        [EnumMember(Value = "get-config")]
        GetConfig,

        [EnumMember(Value = "set-config")]
        SetConfig,

        [EnumMember(Value = "help")]
        Help,

        [EnumMember(Value = "undefined")]
        Undefined,

        /// <summary>
        /// Changing a Value changes the text on the wire, while the C# member name can be renamed
        /// freely.
        /// </summary>
        [EnumMember(Value = "request-parse-failure")]
        RequestParseFailure
    }
}
