/*
 * Holds a fixed set of parameters keyed by an enum type. The key set is chosen once at
 * construction, either from the enum or from a given array. Each entry starts at
 * default(ValueType), which is null for reference types. After that the indexer can only change
 * values of existing keys. Enumeration yields the dictionary's key/value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business
{
    public class APhyPortDeviceConfiguration<ParameterEnum, ValueType> : IEnumerable<KeyValuePair<ParameterEnum, ValueType>>
        where ValueType : new()
    {

        protected Dictionary<ParameterEnum, ValueType> _params;

        public APhyPortDeviceConfiguration()
        {
            _params = new Dictionary<ParameterEnum, ValueType>();

            // Takes every enum value except the last in Enum.GetValues order. For example, an enum
            // {A, B, C} yields keys A and B only.
            foreach (ParameterEnum paramId in Enum.GetValues(typeof(ParameterEnum)).OfType<ParameterEnum>().Take(Enum.GetValues(typeof(ParameterEnum)).OfType<ParameterEnum>().Count() - 1))
            {
                _params[paramId] = default(ValueType);
            }
        }

        public APhyPortDeviceConfiguration(ParameterEnum[] @params)
        {
            _params = new Dictionary<ParameterEnum, ValueType>();
            // Duplicates in the array collapse into a single entry.
            foreach (ParameterEnum param in @params)
            {
                _params[param] = default(ValueType);
            }
        }

        public ValueType this[ParameterEnum key]
        {
            // Reading an absent key throws KeyNotFoundException from the dictionary.
            get { return _params[key]; }
            set
            {
                // Only existing keys are updated, so the key set stays as built by the
                // constructor.
                if (_params.ContainsKey(key))
                {
                    _params[key] = value;
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Parameter {0} does not exist.", key));
                }
            }
        }

        IEnumerator<KeyValuePair<ParameterEnum, ValueType>> IEnumerable<KeyValuePair<ParameterEnum, ValueType>>.GetEnumerator()
        {
            return _params.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _params.GetEnumerator();
        }

    }

}
