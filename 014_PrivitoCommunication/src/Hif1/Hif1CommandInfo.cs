using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Privito.Common;

namespace Privito.Communication.Hif1
{
    /// <summary>
    /// Wire codes and sizes of one HIF1 command, as its Hif1CommandType member's attribute gives
    /// them: a request is the code then ArgLength argument bytes; a reply is DataLength bytes,
    /// preceded by a return-code byte when HasRetCode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Hif1CommandInfoAttribute : Attribute
    {
        public Hif1CommandInfoAttribute(string localCode, string remoteCode, int argLength, int dataLength, bool hasRetCode = true)
        {
            Info = new Hif1CommandInfo(
                localCode == null ? null : HexString.ToBytes(localCode, ""),
                remoteCode == null ? null : HexString.ToBytes(remoteCode, ""),
                (uint)argLength,
                (uint)dataLength,
                hasRetCode);
        }

        public Hif1CommandInfo Info { get; }
    }

    public class Hif1CommandInfo
    {
        public Hif1CommandInfo(byte[] localCode, byte[] remoteCode, uint argLength, uint dataLength, bool hasRetCode)
        {
            LocalCode = localCode;
            RemoteCode = remoteCode;
            ArgLength = argLength;
            DataLength = dataLength;
            HasRetCode = hasRetCode;
        }

        /// <summary>
        /// Code of the command for the chip itself; null when there is none.
        /// </summary>
        public byte[] LocalCode { get; }

        /// <summary>
        /// Code of the command for the chip at the far end of the link; null when there is none.
        /// </summary>
        public byte[] RemoteCode { get; }

        public uint ArgLength { get; }

        public uint DataLength { get; }

        public bool HasRetCode { get; }

        public uint RequestLength => (uint)(LocalCode ?? RemoteCode).Length + ArgLength;

        public uint ResponseLength => DataLength + (HasRetCode ? 1u : 0u);
    }

    public static class Hif1Commands
    {
        private static readonly Dictionary<Hif1CommandType, Hif1CommandInfo> _infos =
            typeof(Hif1CommandType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(x => new { Type = (Hif1CommandType)x.GetValue(null), Attribute = x.GetCustomAttribute<Hif1CommandInfoAttribute>() })
                .Where(x => x.Attribute != null)
                .GroupBy(x => x.Type)
                .ToDictionary(x => x.Key, x => x.First().Attribute.Info);

        public static Hif1CommandInfo GetCommandInfo(Hif1CommandType type)
        {
            return _infos.TryGetValue(type, out var info)
                ? info
                : throw new ArgumentException($"HIF1 command {type} has no command info.");
        }

        /// <summary>
        /// The command whose local or remote code starts the request; the longest matching code
        /// wins. Null when no code matches.
        /// </summary>
        public static Hif1CommandInfo FindCommandInfo(byte[] request)
        {
            return _infos.Values
                .SelectMany(info => new[] { info.LocalCode, info.RemoteCode }.Where(code => code != null).Select(code => new { info, code }))
                .Where(x => request.Length >= x.code.Length && request.Take(x.code.Length).SequenceEqual(x.code))
                .OrderByDescending(x => x.code.Length)
                .Select(x => x.info)
                .FirstOrDefault();
        }
    }
}
