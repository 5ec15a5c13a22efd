/*
 * Lets a caller read a port's name, its latest event time and its events for a given timestamp.
 */
using System;

namespace Privito.Communication.APhyApp
{
    public interface IAPhyAppEventProvider
    {
        string PortName { get; }

        DateTime GetLastTimestamp();

        APhyAppEventMessage[] GetEvents(DateTime timestamp);
    }
}
