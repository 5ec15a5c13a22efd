using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using ValUE.Common.Settings;

namespace ValUE.Business
{
    /// <summary>
    /// Passwords of remote A-PHY application hosts (SSH). A saved password is kept in the
    /// APhyRemoteSessions setting as "address#secret"; an unsaved one only while ValUE runs.
    /// </summary>
    public class APhyRemoteManager
    {
        private static readonly APhyRemoteManager _instance = new APhyRemoteManager();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private APhyRemoteManager()
        {
        }

        public static APhyRemoteManager Instance => _instance;

        /// <summary>
        /// The password given in this run, else the saved one, else null.
        /// </summary>
        public string GetPassword(APhyAppPortName port)
        {
            var address = GetAddress(port);
            lock (_passwords)
            {
                if (_passwords.TryGetValue(address, out var password))
                    return password;
            }

            var saved = ValUESettings.APhyRemoteSessions.FirstOrDefault(x => x.StartsWith(address.ToLower() + "#"));
            return saved?.Substring(address.Length + 1);
        }

        public void SetPassword(APhyAppPortName port, string password, bool save)
        {
            var address = GetAddress(port);
            lock (_passwords)
            {
                _passwords[address] = password;
            }

            ValUESettings.RemoveAPhyRemoteSession(address);
            if (save)
                ValUESettings.AddAPhyRemoteSession(address, password);
        }

        private static string GetAddress(APhyAppPortName port) => $"{port.User}@{port.Host}:{port.Port}";
    }
}
