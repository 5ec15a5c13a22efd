/*
 * Remembers which clear operations were done in the current pass, so targets with the same type,
 * address fields and clear bytes count as one.
 */
using Privito.Common;
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorClearCache
    {
        private HashSet<string> _data = new HashSet<string>();

        string MakeKey(CustomMonitorTargetConfig target)
        {
            // Null ClearData is keyed like an empty array, and Name is not part of the key, so
            // differently named targets can share a key.
            return $"{target.Type}_{target.Leaf}_{target.Reg}_{target.APhyAppCommand}_{(target.ClearData ?? new byte[0]).ToHex()}";
        }

        public void Flush() => _data.Clear();

        public bool Contains(CustomMonitorTargetConfig target) =>
            _data.Contains(MakeKey(target));

        public void Add(CustomMonitorTargetConfig target)
        {
            var key = MakeKey(target);
            if (!_data.Contains(key))
                _data.Add(key);
        }
    }
}
