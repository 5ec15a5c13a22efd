/*
 * A register value shared by several parameters. It derives each parameter's value from that
 * parameter's bit field and can map the value to text through an attached reflector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Regs;

namespace ValUE.Business.Mon
{
    public class MonRegister : Reg
    {
        IEnumerable<MonParameterDefinition> _parameters;

        private Dictionary<string, ParameterReflector> _reflectors = new Dictionary<string, ParameterReflector>();
        public MonRegister(uint address, IEnumerable<MonParameterDefinition> parameters) : base(address)
        {
            _parameters = parameters;
        }

        #region properties

        public Dictionary<string, uint> Values
        {
            get
            {
                Dictionary<string, uint> dict = new Dictionary<string, uint>();
                foreach (MonParameterDefinition p in _parameters)
                {
                    dict.Add(p.Name, CalculateValue(p));
                }

                return dict;
            }
        }

        /// <summary>
        /// Throws if no parameter, or more than one, has that name.
        /// </summary>
        public uint this[string paramName]
        {
            get
            {
                var p = _parameters.Single(x => x.Name == paramName);
                return CalculateValue(p);
            }
        }

        /// <summary>
        /// Returns empty text when no reflector is attached for the name or any step of the lookup
        /// fails.
        /// </summary>
        public string GetAssociatedValue(string parameterName)
        {
            try
            {
                return _reflectors[parameterName].GetStringValue(this[parameterName]);
            }
            catch(Exception)
            {
                return string.Empty;
            }
        }

        public void AddReflector(ParameterReflector reflector)
        {
            if (reflector != null)
                _reflectors.Add(reflector.ParameterName, reflector);
        }
        #endregion


        #region private methods

        /// <summary>
        /// Moves StartBit to bit 31, then shifts right so that StartBit-EndBit+1 bits remain,
        /// assuming 32-bit shifts. Example: raw 0x37 with bits 7..4 shifts left 24 and right 28 to
        /// give 3. With fraction 1 that is divided by 2 to give 1, then Offset is added.
        /// </summary>
        private uint CalculateValue(MonParameterDefinition p)
        {
            // 1) shift
            uint shifted = Convert.ToUInt32((Value << (31 - p.StartBit)) >> (32 - (p.StartBit - p.EndBit + 1)));
            // 2) devide
            long divided = (long)shifted / (long)(1 << p.Fraction);
            // 3) offset
            return (uint)(divided + p.Offset);
        }
        #endregion
    }
}
