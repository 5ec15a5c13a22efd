/*
 * Keeps the monitored parameters in file order and groups them into one MonRegister per distinct
 * address, so each address is read once and its raw value serves every parameter in it. Callers
 * read RegistersAddresses, pass the results to UpdateValues, then read ParametersValues, which
 * gives each parameter's computed value in the original order.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Regs;

namespace ValUE.Business.Mon
{
    public class MonParametersStorage
    {
        private List<MonParameterDefinition> _orderedParameters;
        private MapperFile _mapper;

        private Dictionary<uint, MonRegister> _regDict = new Dictionary<uint, MonRegister>();


        #region c'tor

        /// <summary>
        /// For example, A and B at 0x10 and C at 0x20 give two registers, with 0x10 holding A and
        /// B.
        /// </summary>
        public MonParametersStorage(List<MonParameterDefinition> parameters)
        {
            _orderedParameters = parameters;
            foreach (uint address in parameters.Select(p=> p.Address).Distinct())
            {
                var parms = parameters.Where(p => p.Address == address);
                _regDict[address] = new MonRegister(address, parms);
            }
        }
        #endregion

        #region properties

        public uint[] RegistersAddresses => _regDict.Keys.ToArray();

        public List<string> Names => _orderedParameters.Select(x => x.Name).ToList();

        public List<uint> ParametersValues
        {
            get { return _orderedParameters.Select(x => _regDict[x.Address][x.Name]).ToList(); }
        }

        public MapperFile Mapper
        {
            get { return _mapper; }
            // For each parameter name in each register, attaches the mapper's reflector of that
            // name; names the mapper lacks give null and are ignored.
            set
            {
                foreach (var ofRegister in _regDict)
                {
                    foreach (var ofPair in ofRegister.Value.Values)
                    {
                        ParameterReflector reflector = value[ofPair.Key];
                        ofRegister.Value.AddReflector(reflector);
                    }
                }
                _mapper = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Each address must be one of RegistersAddresses, or the dictionary lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public void UpdateValues(Reg[] registers)
        {
            foreach (var reg in registers)
            {
                _regDict[(uint)reg.Address].Value = reg.Value;
            }
        }
        #endregion
    }
}
