/*
 * Declares the contracts for a serial command link, for finding and reopening a Buddy, and for an
 * HDBT update with progress and log callbacks.
 */
using System;

namespace BuddyUpdater {
    public interface IWire : IDisposable { byte[] Exchange(byte[] bytes, int timeout); string Text(string command, int timeout); }
    public interface IDeviceAccess { Identity Detect(); IWire Open(Identity device); Identity WaitForMcu(Identity previous, int seconds); void Delay(int milliseconds); }
    public interface IHdbt { void Update(string port, string model, string path, Action<int, string> progress, Action<string> log); string InspectImage(string path); }
}
