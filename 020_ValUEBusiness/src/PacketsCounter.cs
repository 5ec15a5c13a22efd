/*
 * Tracks transmitted, received and error packet counts for a named set of packet types. It has a
 * caller-supplied reset action and an enable check that returns true unless another check is
 * passed in.
 */
using System;
using Privito.Abstractions;
using ValUE.Common.Logging;

namespace ValUE.Business;

public class PacketsCounter
{
    private Action _resetAction;

    public PacketsCounter(string name, PType[] types, Action resetAction, Func<bool> isEnabled) : this(name, types, resetAction) 
    {
        IsEnabled = isEnabled;
    }

    public PacketsCounter(string name, PType[] types, Action resetAction)
    {
        this.Name = name;
        this.PTypes = types;
        this._resetAction = resetAction;
        this.IsEnabled = () => true;
    }

    public PType[] PTypes { get; set; }

    public string Name { get; set; }

    public Func<bool> IsEnabled { get; private set; }

    public uint? TransmittedPackets { get; set; }

    public uint? ReceivedPackeets { get; set; }

    public uint? ErrorPackets { get; set; }

    /// <summary>
    /// The counts become 0 only after the reset action succeeds. If the action throws, they become
    /// null to mark them unknown, the error is logged and the exception is not rethrown.
    /// </summary>
    public void Reset()
    {
        try
        {
            this._resetAction?.Invoke();

            TransmittedPackets = 0;
            ReceivedPackeets = 0;
            ErrorPackets = 0;
        }
        catch (Exception ex)
        {
            TransmittedPackets = null;
            ReceivedPackeets = null;
            ErrorPackets = null;

            Logs.Default.Error($"Failed to reset \"{Name}\" packet counter. Reason: {ex.Message}");
        }
    }
}
