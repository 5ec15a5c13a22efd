/*
 * Base object for APhy app host commands: a command code, Parameter bytes sent with it, and a Data
 * buffer whose length is checked against Size. Size comes from the constructor or falls back to
 * the overridable DefaultSize of 4. Subclasses override the flags to choose fixed or dynamic
 * sizing and app-specific mode. Their typed getters call CheckIsValid before decoding Data.
 */
using System;
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyAppCommand
    {
        /// <summary>
        /// Stays null until Size is assigned; once set, it overrides DefaultSize.
        /// </summary>
        private ushort? _size;

        public byte[] Parameter { get; set; } = new byte[0];

        public byte[] Data { get; set; } = new byte[0];

        public APhyAppCommand(HostCmdEnum code)
        {
            Code = code;
        }

        public APhyAppCommand(HostCmdEnum code, ushort size)
        {
            Code = code;
            Size = size;
        }

        public HostCmdEnum Code { get; }

        public ushort Size
        {
            get => _size ?? DefaultSize;
            set => _size = value;
        }

        protected virtual ushort DefaultSize => 4;

        public IAPhyApp App { get; set; }

        public bool IsValid => ValidationError == null;

        /// <summary>
        /// Checks run in order and the first failure is reported: null Data, then dynamic-size Data
        /// longer than Size, then fixed-size Data not exactly Size long, then a missing App. For
        /// example, fixed Size 4 with 2 data bytes gives the "has size 2 but expected 4" message.
        /// </summary>
        public virtual string ValidationError
        {
            get
            {
                if (Data == null)
                {
                    return "Data is null";
                }

                if (IsDynamicSize && Data.Length > Size)
                {
                    return string.Format("Data {0} size {1} is greater then maximum expected {2}", Data.ToHex("-"), Data.Length, Size);
                }

                if (IsFixedSize && Data.Length != Size)
                {
                    return string.Format("Data {0} has size {1} but expected {2}", Data.ToHex("-"), Data.Length, Size);
                }

                if (IsAppSpecific && App == null)
                {
                    return "Command is app specific but App property is null";
                }

                return null;
            }
        }

        protected bool IsFixedSize => !IsDynamicSize;

        protected virtual bool IsDynamicSize => false;

        protected virtual bool IsAppSpecific => false;

        /// <summary>
        /// Throws with the ValidationError text, so typed getters never index into null or wrongly
        /// sized Data.
        /// </summary>
        protected void CheckIsValid()
        {
            if (!IsValid)
            {
                throw new Exception($"Command data is not valid: \"{ValidationError}\".");
            }
        }
    }
}
