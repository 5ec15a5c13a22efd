using System;

namespace Privito.Abstractions
{
    /// <summary>
    /// Extensions of <see cref="IAPhyApp"/>
    /// </summary>
    public static class IAPhyAppExtensions
    {
        /// <summary>
        /// Returns true if the firmware version is 2.0.0 or later.
        /// </summary>
        public static bool IsVa70xxB0(this IAPhyApp app)
        {
            // Inclusive check: exactly 2.0.0 returns true, so every later release is also treated
            // as this variant.
            return app.Version.IsGE(2, 0, 0);
        }
    }
}
