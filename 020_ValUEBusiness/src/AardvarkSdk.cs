using System;
using Privito.Communication.I2c;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    /// <summary>
    /// Loads the Total Phase Aardvark support (through the A-PHY SDK's I2C adapter list) once,
    /// before I2C or ACMP ports are listed on Windows.
    /// </summary>
    public static class AardvarkSdk
    {
        private static readonly object _lock = new object();
        private static bool _initialized;

        public static void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;

                try
                {
                    AardvarkAdapter.FindAdapters();
                    _initialized = true;
                }
                catch (Exception ex)
                {
                    Logs.Default.Warn("Failed to initialize Aardvark adapters.", ex);
                }
            }
        }
    }
}
