/*
 * Named counter value with an optional reset action; a reset is requested with PushReset and
 * carried out later by a caller that checks PopReset and then calls Reset.
 */
using System;
using Privito.Communication.Hif;
using ValUE.Common.Logging;

namespace ValUE.Business.Bist
{
    public class BistCounter
    {
        private Action<HifApi> _reset;
        private bool _resetPending;

        public BistCounter(string name, Action<HifApi> reset = null)
        {
            _reset = reset;

            Name = name;
        }

        public string Name { get; }

        public ulong? Value { get; set; }

        public bool IsResetAvailable => _reset != null;

        /// <summary>
        /// A request on a counter without a reset action is dropped, since the flag takes the value
        /// of IsResetAvailable.
        /// </summary>
        public void PushReset() => _resetPending = IsResetAvailable;

        public bool PopReset()
        {
            if (_resetPending)
            {
                _resetPending = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// On success the value becomes 0; on failure it becomes null and the error is logged, so
        /// the exception does not reach the caller.
        /// </summary>
        public void Reset(HifApi api)
        {
            if (_reset != null)
            {
                try
                {
                    _reset(api);
                    Value = 0;
                }
                catch (Exception ex)
                {
                    Value = null;
                    Logs.Default.Error($"Failed to reset \"{Name}\" counter.", ex);
                }
            }
        }
    }
}
