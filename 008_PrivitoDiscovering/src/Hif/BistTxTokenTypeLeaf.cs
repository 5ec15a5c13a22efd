/*
 * Converts between PamMode and the one-byte token type code for the BIST transmit token type leaf.
 * One private table serves both directions. When built with an instance, that byte precedes the
 * code.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistTxTokenTypeLeaf : Leaf
    {
        public BistTxTokenTypeLeaf() : base(LeafAddresses.BistTxTokenType, 1) { }
        public BistTxTokenTypeLeaf(PamMode pam, Nullable<byte> instance) : base(LeafAddresses.BistTxTokenType, 1)
        {
            Init(pam, instance);
        }

        public void Init(PamMode pam, Nullable<byte> instance)
        {
            if (instance == null)
                Data = new[] { GetPamCode(pam) };
            else
                Data = new[] { (byte)instance, GetPamCode(pam) };
        }

        public PamMode Pam
        {
            get
            {
                CheckIsValid();
                return GetPam(Data[0]);
            }
        }

        /// <summary>
        /// Table: code 0 is PAM_16, code 1 is PAM_8 and code 2 is PAM_4. Adding a mode here makes
        /// both lookups recognise it.
        /// </summary>
        private static readonly Dictionary<byte, PamMode> _pams = new Dictionary<byte, PamMode>
        {
            [0] = PamMode.PAM_16,
            [1] = PamMode.PAM_8,
            [2] = PamMode.PAM_4,
        };

        /// <summary>
        /// Searches the three entries by value. A mode absent from the table throws instead of
        /// producing an arbitrary code.
        /// </summary>
        public static byte GetPamCode(PamMode pam)
        {
            foreach (var item in _pams)
                if (item.Value == pam)
                    return item.Key;
            throw new Exception($"Could not find code for PAM {pam}.");
        }

        /// <summary>
        /// Reverse lookup by key; any code above 2 throws, for example "Could not find PAM for code
        /// 3."
        /// </summary>
        public static PamMode GetPam(byte code)
        {
            foreach (var item in _pams)
                if (item.Key == code)
                    return item.Value;
            throw new Exception($"Could not find PAM for code {code}.");
        }
    }
}
