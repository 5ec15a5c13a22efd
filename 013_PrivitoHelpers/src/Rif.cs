using System;
using Communication = Privito.Communication;
using Privito.Communication.Logger;
using Privito.Communication.Rif;
using Privito.Communication.Server;

namespace Privito.Helpers;

/// <summary>Provides access to RIF (MultiLane) interface operations.</summary>
public static class Rif
{
  /// <summary>Gets timestamp of the last log message of the specified port.</summary>
  ///
  /// <param name="port">Port name.</param>
  /// <returns>System.DateTime</returns>
  public static DateTime GetFirmwareLogLastTimestamp(string port) => GetFirmwareLogProvider(port).GetLastTimestamp();

  /// <summary>Gets all log messages of the specified port that are newer than the specified timestamp.</summary>
  ///
  /// <param name="port">Port name.</param>
  /// <param name="timestamp">The timestamp to filter log messages with.</param>
  /// <returns>Privito.Communication.Logger.FirmwareLogMessage[]</returns>
  public static FirmwareLogMessage[] GetFirmwareLogs(string port, DateTime timestamp) => GetFirmwareLogProvider(port).GetLogs(timestamp);

  /// <summary>Test only method.</summary>
  public static void PauseFirmwareLogProvider(string port)
  {
    // Only a RifTransport provider can be paused. For server ports this call does nothing.
    if (GetFirmwareLogProvider(port) is RifTransport rifTransport)
      rifTransport.Pause();
  }

  /// <summary>Creates RIF message with specified message type and payload.</summary>
  ///
  /// <param name="type">Message type.</param>
  /// <param name="payload">Message payload.</param>
  /// <returns>System.Byte[]</returns>
  public static byte[] SerializeMessage(byte type, byte[] payload)
  {
    // Only type 0xA2 is serialized with the ping flag; every other type byte is cast to
    // RifMessageType and serialized without it.
    var isPing = type == 0xA2;
    return RifSerializer.Serialize(new RifMessage((RifMessageType)type, payload), isPing);
  }

  /// <summary>Creates RIF log message with specified message type and payload.</summary>
  ///
  /// <param name="type">Message type.</param>
  /// <param name="data">Message data.</param>
  /// <returns>System.Byte[]</returns>
  public static byte[] SerializeFirmwareLogMessage(byte type, byte[] data)
  {
    // Without a timestamp argument, the timestamp is whatever this FirmwareLogMessage constructor
    // sets.
    var message = new FirmwareLogMessage(data);
    return SerializeMessage(type, message.Serialize());
  }

  /// <summary>Creates RIF log message with specified message type, timestamp and payload.</summary>
  ///
  /// <param name="type">Message type.</param>
  /// <param name="timestamp">Message date and time.</param>
  /// <param name="data">Message data.</param>
  /// <returns>System.Byte[]</returns>
  public static byte[] SerializeFirmwareLogMessage(byte type, DateTime timestamp, byte[] data)
  {
    var message = new FirmwareLogMessage(timestamp, data);
    return SerializeMessage(type, message.Serialize());
  }

  public static byte[] SerializeFirmwareLogMessage(byte type, FirmwareLogMessage message) => SerializeMessage(type, message.Serialize());

  /// <summary>
  /// Server port names get a new ServerFwLogsProvider on every call. All other names share a
  /// RifTransport through GetOrCreate, so pausing it affects later log reads on that port.
  /// </summary>
  private static IFirmwareLogsProvider GetFirmwareLogProvider(string port)
  {
    var portName = Communication.PortName.Create(port);
    return portName is Communication.ServerPortName
      ? new ServerFwLogsProvider(port)
      : RifTransport.GetOrCreate(port);
  }
}
