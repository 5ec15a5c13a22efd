/*
 * Finds matching HID devices on Windows, opens one as a Win32 handle and exchanges raw byte
 * reports with it; it also walks the tree of USB host controllers and hubs. Open rescans with
 * GetPortsInfo on every call, matches the requested name against generated labels and opens the
 * device path with CreateFile into _handle. Write, Read and Close all work on that one handle: I/O
 * is blocking, or overlapped and bounded by IO_TIMEOUT_MS, and Close zeroes the handle so LazyOpen
 * can reopen it. The static ActivateUsbHubs needs no open port: it finds each present host
 * controller and its root hub, and EnumerateHub and EnumerateHubPorts then recurse into every
 * downstream hub.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Privito.Common;
using Privito.Communication.Utils;
using Privito.Native.Windows;

namespace Privito.Communication.Hid;

public class HidPortWindows : HidPort
{
  /// <summary>
  /// Passed as the CreateFile flags argument only when _useAsyncReadWrite is set, so the handle
  /// supports overlapped ReadFile and WriteFile.
  /// </summary>
  private const int FILE_FLAG_OVERLAPPED = 0x40_000_000;

  /// <summary>
  /// Win32 code for an overlapped call that returned false because the request was queued;
  /// ReadAsync and WriteAsync wait on it instead of failing.
  /// </summary>
  private const int ERROR_IO_PENDING = 997;

  /// <summary>
  /// Longest wait in milliseconds for one pending overlapped read or write before it is cancelled
  /// and an exception is thrown.
  /// </summary>
  private const int IO_TIMEOUT_MS = 64;

  /// <summary>
  /// Only non-root hubs whose hub descriptor reports exactly this many ports get the extra
  /// string-descriptor query and pause in EnumerateHub.
  /// </summary>
  private const int VIRT_HUB_COUNT_OF_PORTS = 7;
  /// <summary>
  /// Language ID used for that query when string descriptor 0 cannot be read from the parent hub.
  /// </summary>
  private const ushort VIRT_HUB_LANG_ID_DEFAULT = 0x0409;
  private const byte VIRT_HUB_DESC_STRING_IDX = 0xFF;
  /// <summary>
  /// Sleep after each such hub answers, so every matching hub adds this many milliseconds to
  /// ActivateUsbHubs.
  /// </summary>
  private const int VIRT_HUB_WAIT_MS = 350;

  /// <summary>
  /// Opens only while no handle is held; Close resets _handle to zero, so a closed port reopens on
  /// its next use.
  /// </summary>
  public override void LazyOpen()
  {
    if (_handle == IntPtr.Zero)
    {
      Open();
    }
  }

  /// <summary>
  /// Its NativeName is compared as a case-insensitive prefix with the labels built by GetPortsInfo.
  /// </summary>
  HidPortName _portName;

  /// <summary>
  /// Open reads this flag to choose the CreateFile flags, and Read and Write read it to choose
  /// their path, so both should see the same value for a given handle.
  /// </summary>
  private bool _useAsyncReadWrite;
  /// <summary>
  /// Zero means not open; IsHandleInvalid also treats -1 as invalid.
  /// </summary>
  private IntPtr _handle = IntPtr.Zero;

  public HidPortWindows(HidPortName portName)
  {
    _portName = portName;
  }

  /// <summary>
  /// The device list is rescanned on every call, so labels follow the current enumeration order and
  /// not any earlier one.
  /// </summary>
  public override void Open()
  {
    Logs.Get(_portName).Debug($"Instance {GetHashCode()} Opening {_portName}");

    List<HidPortInfo> availableKit1Devices = GetPortsInfo();
    // The first device in scan order whose label starts with the requested name wins; for example
    // "hn1" would match both "hn1zu" and "hn10zu", and the earlier one is taken.
    HidPortInfo port = availableKit1Devices.FirstOrDefault(x => x.NativeName.StartsWith(_portName.NativeName, StringComparison.InvariantCultureIgnoreCase));

    if (port is null)
    {
      // If the device is missing, provide detailed description:
      string scannedInfo = availableKit1Devices.Any()
        ? $"{Environment.NewLine}Following list of {availableKit1Devices.Count} port(s) was scanned:{Environment.NewLine}{string.Join(Environment.NewLine, availableKit1Devices.Select(x => x.NativeName))}."
        : string.Empty;

      throw new Exception("HID device \"" + _portName.NativeName + "\" does not exist." + scannedInfo);
    }

    // NativeName is the generated "hn{index}zu" label from GetPortsInfo; CreateFile is given the
    // device path, which GetPortsInfo stores as the port's Name.
    string path = port.Name;
    // Zero flags give a handle for blocking I/O, which ReadSync and WriteSync use.
    int overlappedFlag = _useAsyncReadWrite ? FILE_FLAG_OVERLAPPED : 0;

    // Shared read/write access lets other handles to the same device stay open alongside this one.
    _handle = kernel32.CreateFile(
      path,
      FileAccess.ReadWrite,
      FileShare.ReadWrite,
      IntPtr.Zero,
      FileMode.Open,
      overlappedFlag,
      IntPtr.Zero);

    // A failed CreateFile leaves -1 in _handle, which IsHandleInvalid recognises.
    if (IsHandleInvalid())
    {
      // The error code is fetched before the logging and formatting calls below run.
      int err = Marshal.GetLastWin32Error();

      string errMessage = new Win32Exception(err).Message;
      string errInfo = string.Format("Error opening {0}. CreateFile() returns {1}. GetLastWin32Error: {2}, {3}", _portName, _handle, err, errMessage);

      Logs.Get(_portName).Debug(errInfo);

      throw new HidPortAccessException(errInfo);
    }

    // The test is a case-sensitive Contains, so a product string without "FS", such as one naming
    // "HS", gives false.
    IsFullSpeed = HidLibrary.HidD_GetProductString(_handle).Contains("FS"); // Device determines speed type by value of HS/FS in USB name.

    Logs.Get(_portName).Debug($"HID port opened, Handle = {_handle}, IsFullSpeed = {IsFullSpeed}");
  }

  /// <summary>
  /// Send binary data through HID port to device without response.
  /// </summary>
  /// <param name="data">Data</param>
  public override void Write(byte[] data)
  {
    if (data == null)
    {
      throw new ArgumentNullException("Incorrect data to write");
    }

    if (IsHandleInvalid())
    {
      throw new InvalidOperationException("Failed to send data. Handle of port is not valid");
    }

    // Both paths expect the handle to have been opened in the matching mode by Open.
    if (_useAsyncReadWrite)
    {
      WriteAsync(data);
    }
    else
    {
      WriteSync(data);
    }
  }

  /// <summary>
  /// Sends one buffer with a zero-initialised NativeOverlapped. There are three outcomes: immediate
  /// success falls through to logging; a pending request is waited on for up to IO_TIMEOUT_MS; any
  /// other failure throws.
  /// </summary>
  private void WriteAsync(byte[] data)
  {
    if (data == null)
    {
      throw new ArgumentNullException("Incorrect data to write");
    }

    if (IsHandleInvalid())
    {
      throw new InvalidOperationException("Failed to send data. Handle of port is not valid");
    }

    uint numberOfBytesWritten = 0;
    // Zero-initialised, so the request has no event handle and starts at offset 0.
    NativeOverlapped overlapped = new();

    bool rc = kernel32.WriteFile(_handle, data, (uint)data.Length, out numberOfBytesWritten, ref overlapped, out uint dwError);

    if (!rc)
    {
      if (dwError == ERROR_IO_PENDING)
      {
        uint transferredBytes = 0;

        if (kernel32.GetOverlappedResultEx(_handle, ref overlapped, out transferredBytes, IO_TIMEOUT_MS, bAlertable: true))
        {
          // Some I/O request has completed within timeout
          int writtenBytesWithoutDuplicates = Math.Min((int)transferredBytes, data.Length);

          Logs.Get(_portName).Trace($"Write >>>> Data: {data.ToHex(writtenBytesWithoutDuplicates, " ")}, Length: {writtenBytesWithoutDuplicates}");

          return;
        }
        else
        {
          string errMsg = $"The waiting for pending send {data.Length} bytes to device timed out with {IO_TIMEOUT_MS} ms.";

          // The pending write is cancelled before throwing; if cancellation also fails, both
          // errors go out together in an AggregateException.
          if (!kernel32.CancelIoEx(_handle, ref overlapped))
          {
            throw new AggregateException(new Exception(errMsg), new Exception("Failed to cancel pending send to device."));
          }
          else
          {
            throw new Exception(errMsg);
          }
        }
      }
      else
      {
        throw new Exception($"Failed to initiate sending {data.Length} bytes to device.");
      }
    }

    // At this point, if I/O mechanism is used either this writing was failed, or finished immediately.
    Logs.Get(_portName).Trace("Overlapped I/O mechanism isn't used or the sending finished immediately by some reason.");

    // Reached only when WriteFile returned true at once; the same clamp as above applies to the
    // immediate count.
    int writtenBytes = Math.Min((int)numberOfBytesWritten, data.Length);
    Logs.Get(_portName).Trace($"Write >>>> Data: {data.ToHex(writtenBytes, " ")}, Length: {writtenBytes}");
  }

  /// <summary>
  /// Blocks inside WriteFile because no overlapped structure is passed. The data is traced before
  /// rc is checked.
  /// </summary>
  private void WriteSync(byte[] data)
  {
    uint bytesWritten = 0;
    uint errorDetails = 0;

    bool rc = kernel32.WriteFile(
      _handle,
      data,
      (uint)data.Length,
      out bytesWritten,
      IntPtr.Zero,
      out errorDetails
      );

    Logs.Get(_portName).Trace(() => $"Write >>>> Data: {data.ToHex(" ")}, Length: {bytesWritten}");

    // Only this error code closes the port and throws; any other failed write returns normally,
    // leaving only the trace.
    if (!rc && errorDetails == 1167) // The device is not connected.
    {
      // Closing first leaves _handle at zero, so a later LazyOpen reopens the device instead of
      // reusing the dead handle.
      Close();
      throw new HidTransportException($"WriteFile failed: retcode = {rc}, bytesToWrite = {data.Length}, actuallyWritten = {bytesWritten}.", errorDetails);
    }
  }

  /// <summary>
  /// Read binary data from HID port with waiting of response.
  /// </summary>
  /// <param name="sizeToRead">Size of data to read</param>
  /// <returns></returns>
  public override byte[] Read(int sizeToRead)
  {
    // The handle check comes first, so a closed port throws even when sizeToRead is zero.
    if (IsHandleInvalid())
    {
      throw new InvalidOperationException("Failed to read data. Handle of port is not valid");
    }

    // A size of zero or less skips I/O and returns an empty array.
    if (sizeToRead > 0)
    {
      if (_useAsyncReadWrite)
      {
        return ReadAsync(sizeToRead);
      }
      else
      {
        return ReadSync(sizeToRead);
      }
    }

    return Array.Empty<byte>();
  }

  /// <summary>
  /// Reads up to sizeToRead bytes with overlapped I/O and returns only the bytes received; a
  /// request for 64 that gets 10 returns a 10-byte array. A timeout throws
  /// HidOverlappedTimeoutException, unlike the plain Exception from WriteAsync, so callers can tell
  /// read timeouts apart.
  /// </summary>
  private byte[] ReadAsync(int sizeToRead)
  {
    var data = new byte[sizeToRead];
    uint bytesRead = 0;
    NativeOverlapped overlapped = new ();

    bool rc = kernel32.ReadFile(_handle, data, (uint)data.Length, out bytesRead, ref overlapped, out uint dwError);

    if (!rc)
    {
      if (dwError == ERROR_IO_PENDING)
      {
        uint transferredBytes = 0;
        if (kernel32.GetOverlappedResultEx(_handle, ref overlapped, out transferredBytes, IO_TIMEOUT_MS, bAlertable: true))
        {
          // Some I/O request has completed within timeout
          if (transferredBytes > 0)
          {
            Logs.Get(_portName).Trace(() => $"Read  <<<< Data: {data.ToHex((int)transferredBytes, " ")}, Length: {transferredBytes}");
            // Truncate keeps the first transferredBytes bytes of the buffer.
            return data.Truncate((int)transferredBytes);
          }
        }
        else
        {
          string errMsg = $"The waiting for pending read {data.Length} bytes from device timed out with {IO_TIMEOUT_MS} ms.";

          // As in WriteAsync, the read is cancelled first, and a failed cancel is reported
          // together with the timeout.
          if (!kernel32.CancelIoEx(_handle, ref overlapped))
          {
            throw new AggregateException(new HidOverlappedTimeoutException(errMsg), new Exception("Failed to cancel pending read from device."));
          }
          else
          {
            throw new HidOverlappedTimeoutException(errMsg);
          }
        }
      }
      else
      {
        throw new Exception($"Failed to initiate reading {data.Length} bytes from device.");
      }
    }
    else
    {
      // If an I/O operation has finished immediately, then it will finish successfully.
      // If there is an overlapped port and an event handle then a successfully completed I/O operation will set the event to the signaled state.
      if (bytesRead > 0)
      {
        Logs.Get(_portName).Trace(() => $"Read  <<<< Data: {data.ToHex((int)bytesRead, " ")}, Length: {bytesRead}");
        return data.Truncate((int)bytesRead);
      }
    }

    // Reached when a completed read, immediate or pending, reported zero bytes.
    return Array.Empty<byte>();
  }

  /// <summary>
  /// Blocking read with no timeout. The ReadFile return value is not consulted; the result length
  /// comes only from imagingBytesRead, so a call that reads nothing yields an empty array.
  /// </summary>
  public byte[] ReadSync(int size)
  {
    uint imagingBytesRead;

    byte[] data = new byte[size];

    bool rc = kernel32.ReadFile(
      _handle,
      data,
      (uint)data.Length,
      out imagingBytesRead,
      IntPtr.Zero
      );

    // The hex dump covers the whole buffer, including unfilled bytes, while Length shows the real
    // count.
    Logs.Get(_portName).Trace(() => $"Read  <<<< Data: {data.ToHex(" ")}, Length: {imagingBytesRead}");

    // For example, 64 requested and 20 read returns the first 20 bytes; a full read returns the
    // buffer itself.
    if (imagingBytesRead != data.Length)
    {
      data = data.Truncate((int)imagingBytesRead);
    }

    return data;
  }

  /// <summary>
  /// When the handle is already zero, only the log line runs.
  /// </summary>
  public override void Close()
  {
    Logs.Get(_portName).Debug($"Instance {GetHashCode()} Closing {_portName}");

    if (!IsHandleInvalid())
    {
      bool state = kernel32.CloseHandle(_handle);
      Logs.Get(_portName).Debug($"HID {_portName} Handle = {_handle:X} CloseHandle() returns {state}");

      _handle = IntPtr.Zero;
    }
  }

  /// <summary>
  /// Zero means never opened or already closed; -1 is the value CreateFile returns on failure.
  /// </summary>
  private bool IsHandleInvalid()
  {
    int h = _handle.ToInt32();
    return h == 0 || h == -1;
  }

  /// <summary>
  /// Blocks the calling thread; used for the pause after each seven-port hub.
  /// </summary>
  private static void sdk_delay(int delayMs) { System.Threading.Thread.Sleep(delayMs); }

  // Lowest-level activation of USB Hubs - disconnect and connect again the USB Hub4 and Hub7.
  public static void ActivateUsbHubs()
  {
    Logs.Default.Debug("USB Hubs activation started.");

    // USB Host Controller - extracted from library [C:\kit\WDK-10\WDK10.0.18362\Include\10.0.18362.0\shared\usbiodef.h]
    var GuidDevInterfaceUsbHostController = new Guid("3ABF6F2D-71C4-462a-8A92-1E6861E6AF27");
    // Only interfaces of devices currently present are listed.
    uint flags = SetupApiLibrary.DIGCF_PRESENT | SetupApiLibrary.DIGCF_DEVICEINTERFACE;

    // The device info set built here is released after the loops with
    // SetupDiDestroyDeviceInfoList.
    IntPtr deviceInfoSet = SetupApiLibrary.SetupDiGetClassDevs(GuidDevInterfaceUsbHostController, null, flags);

    SP_DEVINFO_DATA? devInfoData = null;

    uint index = 0;
    // Outer loop walks devices by index until enumeration returns null; the inner loop walks each
    // device's controller interfaces by x.
    while ((devInfoData = SetupApiLibrary.SetupDiEnumDeviceInfo(deviceInfoSet, index)) is not null)
    {
      SP_DEVICE_INTERFACE_DATA? deviceInterfaceData = null;
      uint x = 0;
      while ((deviceInterfaceData = SetupApiLibrary.SetupDiEnumDeviceInterfaces(deviceInfoSet, (SP_DEVINFO_DATA)devInfoData, GuidDevInterfaceUsbHostController, x)) is not null)
      {
        // The first call returns only the needed detail size; zero ends the inner loop for this
        // device, and the outer loop moves on.
        uint size = SetupApiLibrary.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, (SP_DEVICE_INTERFACE_DATA)deviceInterfaceData);

        if (size == 0)
        {
          Logs.Default.Debug("RequiredLength is 0");
          break;
        }

        // The second call, given that size, yields the DevicePath to open.
        IntPtr hostController = kernel32.CreateFile(SetupApiLibrary.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, (SP_DEVICE_INTERFACE_DATA)deviceInterfaceData, size).DevicePath, FileAccess.Write, FileShare.Write, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);

        // A positive value excludes both 0 and -1, so controllers that fail to open are skipped
        // silently.
        if (hostController.ToInt32() > 0)
        {
          Logs.Default.Debug($"HCD {index}");

          var rootHubName = GetRootHubName(hostController);

          if (!string.IsNullOrEmpty(rootHubName))
          {
            Logs.Default.Debug(" --> Root Hub: " + rootHubName);

            // A root hub has no parent handle and no connection data; the nulls make EnumerateHub
            // label it "RootHub" and skip the seven-port query.
            EnumerateHub(IntPtr.Zero,
              rootHubName,
              default,
              default,
              default,
              default,
              default,
              default,
              default
              );
          }
          else
          {
            Logs.Default.Debug("Failure obtaining root hub name.");
          }

          // Each controller handle is closed after its root hub subtree has been walked.
          kernel32.CloseHandle(hostController);
        }

        x++;
      }

      index++;
    }

    if (deviceInfoSet != IntPtr.Zero)
    {
      SetupApiLibrary.SetupDiDestroyDeviceInfoList(deviceInfoSet);
    }

    Logs.Default.Debug("USB Hubs activation finished.");
  }

  /// <summary>
  /// The output starts with a length at byte 0 and the UTF-16 name at byte 4; the trailing 2-byte
  /// terminator is dropped. For example, byte 0 = 42 takes 42 - 4 - 2 = 36 bytes, which is 18
  /// characters. An empty string means the request failed.
  /// </summary>
  private static string GetRootHubName(IntPtr hostController)
  {
    int IOCTL_USB_GET_ROOT_HUB_NAME = 0x00_22_04_08;
    int bufferSize = 256;
    byte[] bytesOut = new byte[bufferSize];
    int bytesRet = 0;
    bool rc = Kernel32Wrapper.DeviceIoControl(hostController, IOCTL_USB_GET_ROOT_HUB_NAME, null, 0, bytesOut, bufferSize, out bytesRet, IntPtr.Zero);

    if (!rc)
    {
      return string.Empty;
    }

    var usbRootHubNameString = Encoding.Unicode.GetString(bytesOut.Skip(4).Take(bytesOut[0] - 4 - 2).ToArray());

    return usbRootHubNameString;
  }

  /// <summary>
  /// Opens the hub at "\\.\" plus its name and reads its node information to get the port count. It
  /// builds and logs a label, and for a non-root seven-port hub queries string descriptors through
  /// the parent hub and then pauses. It ends by walking the ports, which recurses into child hubs.
  /// It returns silently if the hub cannot be opened or its node information cannot be read.
  /// </summary>
  private static void EnumerateHub(
    IntPtr hParentDevice,
    string hubName,
    Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX? ConnectionInfo,
    Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX_V2? ConnectionInfoV2,
    Kernel32Wrapper.USB_PORT_CONNECTOR_PROPERTIES? PortConnectorProps,
    Kernel32Wrapper.USB_DESCRIPTOR_REQUEST? ConfigDesc,
    Kernel32Wrapper.USB_DESCRIPTOR_REQUEST? BosDesc,
    Kernel32Wrapper.STRING_DESCRIPTOR_NODE? StringDescs,
    Kernel32Wrapper.USB_DEVICE_PNP_STRINGS? DevProps
    )
  {
    // -1 as a handle, the failure value of CreateFile.
    IntPtr invalidHandleValue1 = IntPtr.Zero - 1;
    Kernel32Wrapper.USB_NODE_INFORMATION? hubInfo = null;
    IntPtr hub = IntPtr.Zero;
    int bytesReturned;
    var devicePropBuilder = new StringBuilder();

    string deviceProperties;

    bytesReturned = 0;

    hub = kernel32.CreateFile("\\\\.\\" + hubName, FileAccess.Write, FileShare.Write, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);

    if (hub == invalidHandleValue1)
    {
      return;
    }

    // Obtaining USB_NODE_INFORMATION (type casting).
    int IOCTL_USB_GET_NODE_INFORMATION = 0x00_22_04_08;
    int nodeInfoSize = 256;
    byte[] nodeInfoBytesOut = new byte[nodeInfoSize];

    if (!Kernel32Wrapper.DeviceIoControl(hub, IOCTL_USB_GET_NODE_INFORMATION, nodeInfoBytesOut, nodeInfoSize, nodeInfoBytesOut, nodeInfoSize, out bytesReturned, IntPtr.Zero))
    {
      return;
    }
    // The port count used below comes from the hub descriptor inside this parsed structure.
    hubInfo = Kernel32Wrapper.USB_NODE_INFORMATION.Parse(nodeInfoBytesOut);

    int IOCTL_USB_GET_HUB_INFORMATION_EX = 0x00_22_04_54;
    int connIxSize = 256;
    byte[] connIxBytesOut = new byte[connIxSize];

    Kernel32Wrapper.DeviceIoControl(hub, IOCTL_USB_GET_HUB_INFORMATION_EX, connIxBytesOut, connIxSize, connIxBytesOut, connIxSize, out bytesReturned, IntPtr.Zero);

    _ = Kernel32Wrapper.USB_HUB_INFORMATION_EX.Parse(connIxBytesOut);

    int IOCTL_USB_GET_HUB_CAPABILITIES_EX = 0x00_22_04_50;
    int connAttrSize = 256;
    byte[] connAttrBytesOut = new byte[connAttrSize];

    Kernel32Wrapper.DeviceIoControl(hub, IOCTL_USB_GET_HUB_CAPABILITIES_EX, connAttrBytesOut, connAttrSize, connAttrBytesOut, connAttrSize, out bytesReturned, IntPtr.Zero);

    if (ConnectionInfo is not null)
    {
      devicePropBuilder.Append(string.Format("[Port{0}] ", ConnectionInfo?.ConnectionIndex));
      devicePropBuilder.Append(" :  ");
    }

    // A root hub logs as "RootHub"; a child hub on connection 3 logs as "[Port3]  :  " followed by
    // its name.
    if (DevProps is null)
    {
      if (ConnectionInfo is not null)
      {
        devicePropBuilder.Append(hubName);
      }
      else
      {
        devicePropBuilder.Append("RootHub");
      }
    }

    byte? numberOfPorts = hubInfo?.HubInformation.HubDescriptor.bNumberOfPorts;

    // ConnectionInfo is null only for root hubs, so they never take this branch.
    if (ConnectionInfo is not null && numberOfPorts == VIRT_HUB_COUNT_OF_PORTS)
    {
      ushort languageId = VIRT_HUB_LANG_ID_DEFAULT;

      // String descriptor index 0 carries the supported language IDs; it is asked from the parent
      // hub at this hub's connection index.
      Kernel32Wrapper.STRING_DESCRIPTOR_NODE? stringDesc0 = GetStringDescriptor(hParentDevice, (int)ConnectionInfo?.ConnectionIndex, 0x00, 0x00);

      if (stringDesc0 is not null)
      {
        byte? stringDescLength = stringDesc0?.StringDescriptor.bLength;
        int? numOfChars = stringDescLength / 2;
        languageId = Convert.ToUInt16(stringDesc0?.StringDescriptor.bString ?? default);
      }

      // If descriptor 0 could not be read, VIRT_HUB_LANG_ID_DEFAULT is used as the language.
      Kernel32Wrapper.STRING_DESCRIPTOR_NODE? stringDesc = GetStringDescriptor(hParentDevice, (int)ConnectionInfo?.ConnectionIndex, VIRT_HUB_DESC_STRING_IDX, languageId);

      if (stringDesc is not null)
      {
        Logs.Default.Debug(string.Format("   VIRT_HUB_DESC_STRING(0x{0:X2}): {1}", VIRT_HUB_DESC_STRING_IDX, stringDesc?.StringDescriptor.bString));

        // The pause happens only when the requested descriptor was returned.
        sdk_delay(VIRT_HUB_WAIT_MS);
      }
    }

    deviceProperties = devicePropBuilder.ToString();
    Logs.Default.Debug($"  --> Hub: {deviceProperties} (Ports: {numberOfPorts})");

    // Ports are numbered from 1, so this passes the count as the last port index.
    EnumerateHubPorts(hub, (uint)numberOfPorts);

    kernel32.CloseHandle(hub);
  }

  /// <summary>
  /// Builds a 12-byte USB_DESCRIPTOR_REQUEST header plus 255 data bytes, sends it to the hub for
  /// one connection index and checks the reply. It returns a node holding bLength, the descriptor
  /// type and the first string byte, or null when any check fails.
  /// </summary>
  private static Kernel32Wrapper.STRING_DESCRIPTOR_NODE? GetStringDescriptor(
   IntPtr hHubDevice,
   int ConnectionIndex,
   byte DescriptorIndex,
   ushort LanguageID)
  {
    int nBytes = 0;
    int nBytesReturned = 0;

    const int MAXIMUM_USB_STRING_LENGTH = 255;
    const int USB_DESCRIPTOR_REQUEST_SIZE = 12;

    int iStringDescReqSize = (int)(USB_DESCRIPTOR_REQUEST_SIZE + MAXIMUM_USB_STRING_LENGTH);
    byte[] stringDescReqBuffer = new byte[iStringDescReqSize];

    nBytes = iStringDescReqSize;

    byte[] stringDescReqBufferOut = new byte[nBytes];
    // Convert.ToByte throws OverflowException for connection indexes above 255.
    stringDescReqBufferOut[0] = Convert.ToByte(ConnectionIndex);

    var USB_STRING_DESCRIPTOR_TYPE = 3;

    // Descriptor type in the high byte and index in the low byte, stored little-endian: index 0
    // gives 0x0300, written as bytes 0x00 then 0x03.
    var wValue = Convert.ToInt32(USB_STRING_DESCRIPTOR_TYPE << 8 | DescriptorIndex);
    stringDescReqBufferOut[6] = Convert.ToByte((wValue & 0x00FF));
    stringDescReqBufferOut[7] = Convert.ToByte((wValue & 0xFF00) >> 8);

    stringDescReqBufferOut[8] = Convert.ToByte((LanguageID & 0x00FF));
    stringDescReqBufferOut[9] = Convert.ToByte((LanguageID & 0xFF00) >> 8);

    // 267 - 12 = 255, written as bytes 0xFF then 0x00.
    var wLength = Convert.ToInt32(nBytes - USB_DESCRIPTOR_REQUEST_SIZE);

    stringDescReqBufferOut[10] = Convert.ToByte((wLength & 0x00FF));
    stringDescReqBufferOut[11] = Convert.ToByte((wLength & 0xFF00) >> 8);

    byte[] stringDescReqBufferIn = new byte[nBytes];
    var IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION = 0x00_22_04_10;

    bool rc = Kernel32Wrapper.DeviceIoControl(hHubDevice, IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION, stringDescReqBufferOut, nBytes, stringDescReqBufferIn, nBytes, out nBytesReturned, IntPtr.Zero);

    if (!rc)
    {
      Logs.Default.Debug("Failed Get 'stringDescReq'.");
      return null;
    }

    // At least the length and type bytes must have come back.
    if (nBytesReturned < 2)
    {
      Logs.Default.Debug("Failed. `nBytesReturned < 2`.");
      return null;
    }

    int offset = USB_DESCRIPTOR_REQUEST_SIZE;

    if (stringDescReqBufferIn[offset + 1] != Convert.ToByte(USB_STRING_DESCRIPTOR_TYPE))
    {
      Logs.Default.Debug("Failed. `stringDescRespBuffer[1] != USB_STRING_DESCRIPTOR_TYPE`.");
      return null;
    }

    // The descriptor's own length must equal the bytes returned past the header; for example, 30
    // returned needs bLength 18.
    if (stringDescReqBufferIn[offset] != nBytesReturned - USB_DESCRIPTOR_REQUEST_SIZE)
    {
      Logs.Default.Debug("Failed. `stringDescReqBuffer[0] != (nBytesReturned - 12)`.");
      return null;
    }

    // The string body is UTF-16, so a valid length is even.
    if (stringDescReqBufferIn[offset] % 2 != 0)
    {
      Logs.Default.Debug($"Failed. `stringDescRespBuffer[0] % 2 != 0`.");
      return null;
    }

    var stringDescriptorNode = new Kernel32Wrapper.STRING_DESCRIPTOR_NODE()
    {
      DescriptorIndex = DescriptorIndex,
      LanguageID = LanguageID,
      StringDescriptor = new Kernel32Wrapper.USB_STRING_DESCRIPTOR()
      {
        bLength = stringDescReqBufferIn[offset],
        bDescriptorType = stringDescReqBufferIn[offset + 1],
        bString = stringDescReqBufferIn[offset + 2]
      }
    };

    return stringDescriptorNode;
  }

  /// <summary>
  /// Queries each port from 1 to NumPorts. It first asks for connector properties and the V2
  /// connection info, then the extended connection info, falling back to the older request. A port
  /// is skipped only when both connection-info requests fail. Each port that holds a hub is
  /// enumerated recursively, so the walk follows hub chains to any depth.
  /// </summary>
  private static void EnumerateHubPorts(IntPtr hHubDevice, uint NumPorts)
  {
    Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX connectionInformationEx = new Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX();
    Kernel32Wrapper.USB_PORT_CONNECTOR_PROPERTIES? portProps = null;
    Kernel32Wrapper.USB_PORT_CONNECTOR_PROPERTIES portConnectorProps = new Kernel32Wrapper.USB_PORT_CONNECTOR_PROPERTIES();
    Kernel32Wrapper.USB_DESCRIPTOR_REQUEST? deviceDesc = null;
    Kernel32Wrapper.USB_DESCRIPTOR_REQUEST? configDesc = null;
    Kernel32Wrapper.STRING_DESCRIPTOR_NODE? stringDescs = null;
    Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX_V2? connInfoV2 = null;
    Kernel32Wrapper.USB_DEVICE_PNP_STRINGS? deviceProps = null;

    for (int port = 1; port <= NumPorts; port++)
    {
      int nBytesEx;
      int nBytes;

      portProps = null;
      deviceDesc = null;
      configDesc = null;
      stringDescs = null;
      connInfoV2 = null;
      deviceProps = null;

      connectionInformationEx = new Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX();
      connInfoV2 = new Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX_V2();
      portConnectorProps.ConnectionIndex = port;

      byte cycles = 0xFF;
      byte[] infoExBytes = new byte[cycles];

      infoExBytes[0] = (byte)port;
      var IOCTL_USB_GET_PORT_CONNECTOR_PROPERTIES = 0x00_22_04_58;

      // The result of this request is not read afterwards.
      Kernel32Wrapper.DeviceIoControl(hHubDevice,
          IOCTL_USB_GET_PORT_CONNECTOR_PROPERTIES,
          infoExBytes,
          cycles,
          infoExBytes,
          cycles,
          out nBytes,
          IntPtr.Zero);

      // USB 3
      // Request USB_NODE_CONNECTION_INFORMATION_EX_V2
      byte cycles1 = 0xFF;
      byte[] infoExBytesV2 = new byte[cycles1];

      // Initialize as V2 (first 8 bytes):
      infoExBytesV2[0] = ((byte)(port));
      infoExBytesV2[4] = ((byte)(cycles1));
      infoExBytesV2[12] = ((byte)(0x04));

      var IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX_V2 = 0x00_22_04_5C;

      if (!Kernel32Wrapper.DeviceIoControl(hHubDevice,
          IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX_V2,
          infoExBytesV2,
          cycles1,
          infoExBytesV2,
          cycles1,
          out nBytes,
          IntPtr.Zero))
      {
        connInfoV2 = null;
      }

      var cycles2 = 0xFF;
      byte[] infoExBytes1 = new byte[cycles2];
      infoExBytes1[0] = (byte)port;
      var USB_GET_NODE_CONNECTION_INFORMATION_EX = 0x00_22_04_48;
      // The request length is taken from cycles1, which also equals 0xFF, the size of
      // infoExBytes1.
      bool rc = Kernel32Wrapper.DeviceIoControl(hHubDevice,
          USB_GET_NODE_CONNECTION_INFORMATION_EX,
          infoExBytes1,
          cycles1,
          infoExBytes1,
          cycles1,
          out nBytesEx,
          IntPtr.Zero);

      // Parse info
      var devIsHub = false;
      if (rc)
      {
        connectionInformationEx = Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION_EX.Parse(infoExBytes1);
        devIsHub = Convert.ToBoolean(connectionInformationEx.DeviceIsHub);
      }
      else
      {
        Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION? connectionInformation = null;
        // Fixed buffer size for the older connection-information request.
        nBytesEx = 365;

        int cycles3 = nBytesEx;
        byte[] infoExBytes3 = new byte[cycles3];

        infoExBytes3[0] = (byte)port;

        var IOCTL_USB_GET_NODE_CONNECTION_INFORMATION = 0x00_22_04_0C;
        if (!Kernel32Wrapper.DeviceIoControl(hHubDevice, IOCTL_USB_GET_NODE_CONNECTION_INFORMATION, infoExBytes3, cycles3, infoExBytes3, cycles3, out nBytesEx,
            IntPtr.Zero))
        {
          // Ports that answer neither request are skipped, and the loop continues with the next
          // port.
          continue;
        }
        else
        {
          connectionInformation = Kernel32Wrapper.USB_NODE_CONNECTION_INFORMATION.Parse(infoExBytes3);
          devIsHub = Convert.ToBoolean(connectionInformation?.DeviceIsHub);
        }
      }

      // If the connected device is a hub, enumerate it as well
      if (devIsHub)
      {
        var extHubName = GetExternalHubName(hHubDevice, port);
        if (!string.IsNullOrEmpty(extHubName))
        {
          // This hub's handle becomes the parent, so the child's string descriptors are requested
          // through this hub at the child's connection index.
          EnumerateHub(hHubDevice,
              extHubName,
              connectionInformationEx,
              connInfoV2,
              portProps,
              configDesc,
              deviceDesc,
              stringDescs,
              deviceProps
              );
        }
      }
    }
  }

  /// <summary>
  /// Two calls: the first, with a 10-byte buffer, learns the needed size from byte 4; the second,
  /// with that size, returns the name from byte 8 onward. For example, 60 bytes returned gives 60 -
  /// 10 + 2 = 52 bytes, which is 26 UTF-16 characters. Null means a call failed, and callers skip
  /// it through IsNullOrEmpty.
  /// </summary>
  private static string GetExternalHubName(IntPtr Hub, int index)
  {
    bool success = false;
    int nBytes = 11 - 1;
    int nBytesReturned = 0;
    byte[] extNameBytes = new byte[nBytes];

    extNameBytes[0] = Convert.ToByte(index);
    var IOCTL_USB_GET_NODE_CONNECTION_NAME = 0x00_22_04_14;
    success = Kernel32Wrapper.DeviceIoControl(Hub, IOCTL_USB_GET_NODE_CONNECTION_NAME, extNameBytes, nBytes, extNameBytes, nBytes, out nBytesReturned, IntPtr.Zero);
    if (!success)
    {
      Logs.Default.Debug("Error getting 'extHubName'.");
      return null;
    }

    // Only the low byte of the reported size is read, so the second buffer is at most 255 bytes.
    nBytes = extNameBytes[4];

    int nTotalBytes = nBytes;
    byte[] extNameToTalBytes = new byte[nBytes];
    extNameToTalBytes[0] = Convert.ToByte(index);

    success = Kernel32Wrapper.DeviceIoControl(Hub, IOCTL_USB_GET_NODE_CONNECTION_NAME, extNameToTalBytes, nTotalBytes, extNameToTalBytes, nTotalBytes, out nBytesReturned, IntPtr.Zero);
    if (!success)
    {
      Logs.Default.Debug("Error getting 'extHubNameW'.");
      return null;
    }

    if (!success)
    {
      return string.Empty;
    }

    var extHubNameString = Encoding.Unicode.GetString(extNameToTalBytes.Skip(8).Take(nBytesReturned - 10 + 2).ToArray());
    return extHubNameString;
  }

  /// <summary>
  /// Lists present HID interfaces, using only interface 0 of each device, and opens each one
  /// briefly to read its vendor and product IDs. Devices matching the expected ID constants are
  /// kept under labels "hn0zu", "hn1zu" and so on in discovery order; two matches among five HID
  /// devices give hn0zu and hn1zu. Each probe handle is closed before the next device.
  /// </summary>
  public static List<HidPortInfo> GetPortsInfo()
  {
    List<HidPortInfo> workingHidPorts = new ();

    Guid guid = HidLibrary.HidD_GetHidGuid();

    IntPtr deviceInfoSet = SetupApiLibrary.SetupDiGetClassDevs(guid, null, SetupApiLibrary.DIGCF_DEVICEINTERFACE | SetupApiLibrary.DIGCF_PRESENT);

    uint index = 0;
    SP_DEVINFO_DATA? devInfoData = null;
    while ((devInfoData = SetupApiLibrary.SetupDiEnumDeviceInfo(deviceInfoSet, index)) != null)
    {
      if (SetupApiLibrary.SetupDiEnumDeviceInterfaces(deviceInfoSet, (SP_DEVINFO_DATA)devInfoData, guid, 0) is SP_DEVICE_INTERFACE_DATA deviceInterfaceData)
      {
        uint size = SetupApiLibrary.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, deviceInterfaceData);

        if (size > 0)
        {
          SP_DEVICE_INTERFACE_DETAIL_DATA detailedInterfaceData = SetupApiLibrary.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, deviceInterfaceData, size);

          // Positions of the necessary data in structure can vary.
          // Create data for CreateFile function from device name.
          IntPtr hidHandle = kernel32.CreateFile(detailedInterfaceData.DevicePath, FileAccess.ReadWrite, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);

          // A handle that fails to open, or whose attributes cannot be read, leaves the device out
          // of the list.
          if (hidHandle.ToInt32() > 0)
          {
            HIDD_ATTRIBUTES? hidAttributes = HidLibrary.HidD_GetAttributes(hidHandle);

            if (hidAttributes is not null)
            {
              HIDD_ATTRIBUTES hidAttr = (HIDD_ATTRIBUTES)hidAttributes;
              if (hidAttr.VendorID == PRIVITO_VID && hidAttr.ProductID == PRIVITO_PID)
              {
                // The label number is the count of matches so far, so labels shift when devices
                // are added or removed.
                int newIndex = workingHidPorts.Count;

                string willNeverBeUsed = "";
                workingHidPorts.Add(new HidPortInfo(
                  nativeName: $"hn{newIndex}zu",
                  name: detailedInterfaceData.DevicePath,
                  description: willNeverBeUsed));
              }
            }
          }

          kernel32.CloseHandle(hidHandle);
        }
      }

      index++;
    }

    // The enumeration set is released before returning, even when no device matched.
    if (deviceInfoSet != IntPtr.Zero)
    {
      SetupApiLibrary.SetupDiDestroyDeviceInfoList(deviceInfoSet);
    }


    return workingHidPorts;
  }
}
