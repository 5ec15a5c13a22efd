/*
 * Defines the GetStatistics request and response and the snapshot data they carry, with JSON names
 * in hyphenated form. The response stores its StatisticsSnapshot in the inherited Response object,
 * and the request only passes its args through to the base class.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Privito.Communication.Server;

namespace Privito.Communication.Server.Commands
{
    public class GetStatisticsRequest : ServerCommandRequest
    {
        public GetStatisticsRequest() : this(null)
        {
        }

        public GetStatisticsRequest(Dictionary<string, string> args) : base(ServerCommand.GetStatistics, args)
        {
        }
    }

    public class GetStatisticsResponse : ServerCommandResponse
    {
        public GetStatisticsResponse() : base(ServerCommand.GetStatistics)
        {
            // A new response starts with an empty snapshot, so GetSnapshot returns non-null until
            // Response is replaced.
            Response = new StatisticsSnapshot();
        }

        public void SetSnapshot(StatisticsSnapshot snapshot)
        {
            Response = snapshot;
        }

        public StatisticsSnapshot GetSnapshot()
        {
            // GetSnapshot gives null when Response holds anything other than a StatisticsSnapshot.
            return Response as StatisticsSnapshot;
        }
    }

    public class StatisticsSnapshot
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("memory-usage")]
        public Int64 MemoryUsage { get; set; }

        [JsonProperty("cpu-usage")]
        public double CpuUsage { get; set; }

        [JsonProperty("work-time")]
        public int WorkTime { get; set; }

        [JsonProperty("connections")]
        public List<ConnectionInfo> Connections { get; set; } = new List<ConnectionInfo>();
    }

    public class ConnectionInfo
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("connection-time")]
        public int ConnectionTime { get; set; }

        [JsonProperty("requests-per-second")]
        public int RequestsPerSecond { get; set; }
    }
}
