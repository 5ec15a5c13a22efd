/*
 * Base for single HIF1 commands: the type picks a fixed info record holding the local and remote
 * codes, the argument length and the reply shape. Subclasses expose typed fields over a
 * zero-filled argument buffer, and IsLocal picks which code Pack prefixes. A reply lands in Data
 * only when the command runs through RunCommand; transaction runs keep the reply on the
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.Hif1;
using Privito.Regs;

namespace Privito.Discovering.Hif1
{
    public abstract class Hif1Command
    {
        byte[] _argument;

        public Hif1CommandType Type { get; }
        public Hif1CommandInfo Info { get; }

        public Hif1Command(Hif1CommandType type)
        {
            Type = type;
            Info = Hif1Commands.GetCommandInfo(Type);
            _argument = new byte[Info.ArgLength];
        }

        public bool IsLocal { get; set; }

        public byte[] Code => IsLocal ? Info.LocalCode : Info.RemoteCode;

        public byte[] Argument
        {
            get => _argument;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // The buffer keeps its size and identity because values are copied into it, so
                // subclasses that write Argument[i] directly stay consistent with these setters.
                if (_argument.Length != value.Length)
                    throw new ArgumentException($"Failed to set command Argument. Expected size {_argument.Length}. Actual {value.Length}.");

                Array.Copy(value, _argument, value.Length);
            }
        }

        public byte[] Data
        {
            get;
            set;
        }

        public byte[] Pack()
        {
            var bytes = new List<byte>();
            bytes.AddRange(Code);
            bytes.AddRange(Argument);
            return bytes.ToArray();
        }

        protected ushort GetArgumentUInt16() => Argument.ToUInt16();
        /// <summary>
        /// Fails unless ArgLength equals the byte count that GetBytes yields.
        /// </summary>
        protected void SetArgumentUInt16(ushort argument) => Argument = argument.GetBytes();
        
        protected uint GetArgumentUInt32() => Argument.ToUInt32();
        protected void SetArgumentUInt32(uint argument) => Argument = argument.GetBytes();
    }
}
