/*
 * Caches raw bytes per distinct read for one frame, so targets with the same type, leaf, register,
 * command and params share one read even when their names differ.
 */
using Privito.Common;
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorDataCache
    {
        private Dictionary<string, byte[]> _data = new Dictionary<string, byte[]>();

        string MakeKey(CustomMonitorTargetConfig target)
        {
            // Name, size and byte range are not in the key, so targets that differ only there
            // decode the same cached bytes.
            return $"{target.Type}_{target.Leaf}_{target.Reg}_{target.APhyAppCommand}_{(target.Params ?? new byte[0]).ToHex()}";
        }

        public void Flush() => _data.Clear();
        
        public bool Contains(CustomMonitorTargetConfig target) =>
            _data.ContainsKey(MakeKey(target));

        public byte[] this[CustomMonitorTargetConfig target]
        {
            get
            {
                var key = MakeKey(target);
                // A missing key reads as null, which callers treat as a failed read.
                return _data.ContainsKey(key) ? _data[key] : null;
            }
            set
            {
                var key = MakeKey(target);
                //To prevent caching of invalid data 
                if (value != null && !_data.ContainsKey(key))
                    _data[key] = value;
            }
        }
    }
}
