using System;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Images;
using Privito.Leaves;
using Privito.Programming;

using HexString = Privito.Common.HexString;

namespace Privito.Helpers;

/// <summary>Provides access to VCP (Privito proprietary protocol) interface operations.</summary>
public static class Vcp
{
  /// <summary>Executes HIF.GET operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to GET.</param>
  /// <param name="size">The max operation response length to return.</param>
  /// <returns>The response from GET operation.</returns>
  /// <example>
  /// <code>
  /// var resp = Vcp.Get("COM1", "12 3456", "0x4", 0x8);
  /// var resp = Vcp.Get("COM1", "12 3456", "32", 0x8);
  /// var resp = Vcp.Get("COM1", "12 3456", "32.7.8", 0x8);
  /// </code>
  /// </example>
  public static byte[] Get(string port, string address, string leaf, UInt16 size) => Vcp.Get(port, address, LeafAddress.Parse(leaf), size);

  /// <summary>Executes HIF.GET operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to GET.</param>
  /// <param name="size">The max operation response length to return.</param>
  /// <returns>The response from GET operation.</returns>
  /// <example>
  /// <code>
  /// var resp = Vcp.Get("COM1", "12 3456", 0x4, 0x8);
  /// var resp = Vcp.Get("COM1", "12 3456", 32, 0x8);
  /// </code>
  /// </example>
  public static byte[] Get(string port, string address, UInt32 leaf, UInt16 size) => HifApi.Create(port).Get(VcpAddress.Parse(address), leaf, size);

  /// <summary>Executes HIF.GETP operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to GETP.</param>
  /// <param name="size">The max operation response length to return.</param>
  /// <param name="parameter">The GETP operation parameter.</param>
  /// <returns>The response from GETP operation.</returns>
  /// <example>
  /// <code>
  /// var resp = Vcp.GetP("COM1", "12 3456", "0x8", 0x8, new byte[] { 0x0f, 0x00 });
  /// var resp = Vcp.GetP("COM1", "12 3456", "32", 0x8, new byte[] { 0x0f, 0x00 });
  /// var resp = Vcp.GetP("COM1", "12 3456", "0xf", 0x8, "0x4d, 0x01, 0x01");
  /// </code>
  /// </example>
  public static byte[] GetP(string port, string address, string leaf, UInt16 size, byte[] parameter) => Vcp.GetP(port, address, LeafAddress.Parse(leaf), size, parameter);

  /// <summary>Executes HIF.GETP operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to GETP.</param>
  /// <param name="size">The max operation response length to return.</param>
  /// <param name="parameter">The GETP operation parameter.</param>
  /// <returns>The response from GETP operation.</returns>
  /// <example>
  /// <code>
  /// var resp = Vcp.GetP("COM1", "12 3456", "0xf", 0x8, "0x4d, 0x01, 0x01");
  /// var resp = Vcp.GetP("COM1", "12 3456", "0xf", 0x8, "4D 01 01");
  /// </code>
  /// </example>
  public static byte[] GetP(string port, string address, string leaf, UInt16 size, string parameter) => Vcp.GetP(port, address, LeafAddress.Parse(leaf), size, HexString.ToBytes(parameter));

  /// <summary>Executes HIF.GETP operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to GETP.</param>
  /// <param name="size">The max operation response length to return.</param>
  /// <param name="parameter">The GETP operation parameter.</param>
  /// <returns>The response from GETP operation.</returns>
  /// <example>
  /// <code>
  /// var resp = Vcp.GetP("COM1", "12 3456", 0xf, 0x8, new byte[] { 0x4d, 0x01, 0x01 });
  /// var resp = Vcp.GetP("COM1", "12 3456", 0xf, 0x8, new byte[] { 0x4D, 0x01, 0x01 });
  /// </code>
  /// </example>
  public static byte[] GetP(string port, string address, UInt32 leaf, UInt16 size, byte[] parameter) => HifApi.Create(port).GetP(VcpAddress.Parse(address), leaf, size, parameter);

  /// <summary>Executes HIF.SET operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to SET.</param>
  /// <param name="data">The SET operation data.</param>
  /// <returns>The response data from SET operation.</returns>
  public static byte[] Set(string port, string address, string leaf, byte[] data) => Vcp.Set(port, address, LeafAddress.Parse(leaf), data);

  /// <summary>Executes HIF.SET operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to SET.</param>
  /// <param name="data">The SET operation data.</param>
  /// <returns>The response from SET operation.</returns>
  public static byte[] Set(string port, string address, string leaf, string data) => Vcp.Set(port, address, LeafAddress.Parse(leaf), HexString.ToBytes(data));

  /// <summary>Executes HIF.SET operation on a chip with specified address and leaf.</summary>
  ///
  /// <param name="port">The port to send operation via.</param>
  /// <param name="address">The VCP address of the target chip.</param>
  /// <param name="leaf">The leaf to SET.</param>
  /// <param name="data">The SET operation data.</param>
  /// <returns>The response from SET operation.</returns>
  public static byte[] Set(string port, string address, uint leaf, byte[] data) => HifApi.Create(port).Set(VcpAddress.Parse(address), leaf, data);

  /// <summary>Erases full CPU flash memory of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  public static void EraseFull(string port, string address) => EraseFull(port, address, System.Threading.CancellationToken.None);

  /// <summary>Erases full CPU flash memory of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void EraseFull(string port, string address, System.Threading.CancellationToken cancel) => EraseFull(port, address, status: null, cancel);

  /// <summary>Erases full CPU flash memory of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  /// <param name="status">The progress to report erase status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void EraseFull(string port, string address, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    // The target is built from the address alone and is not looked up among discovered chips. A
    // malformed address throws before any flash operation starts.
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    // With no status sink, a Progress with no callback is used, so the programming API always gets
    // a progress object.
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    // This call erases the whole CPU flash; EraseBank below limits the erase to one bank.
    api.EraseFull(target, progress, cancel);
  }

  /// <summary>Erases specified CPU flash memory bank of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  /// <param name="bank">The CPU flash memory bank to erase.</param>
  public static void EraseBank(string port, string address, uint bank) => EraseBank(port, address, bank, System.Threading.CancellationToken.None);

  /// <summary>Erases specified CPU flash memory bank of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  /// <param name="bank">The CPU flash memory bank to erase.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void EraseBank(string port, string address, uint bank, System.Threading.CancellationToken cancel) => EraseBank(port, address, bank, status: null, cancel);

  /// <summary>Erases specified CPU flash memory bank of the specified chip.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to erase.</param>
  /// <param name="bank">The CPU flash memory bank to erase.</param>
  /// <param name="status">The progress to report erase status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void EraseBank(string port, string address, uint bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    // The bank number is passed through unchecked; its range is left to the programming API.
    api.EraseBank(target, bank, progress, cancel);
  }

  /// <summary>Programs specified chip with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="path">The path of the .hex image</param>
  public static void Burn(string port, string address, string path) => Vcp.Burn(port, address, path, bank: null, status: null, cancel: System.Threading.CancellationToken.None);

  /// <summary>Programs specified chip with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to program. Use bank value to enforce image bank number.</param>
  public static void Burn(string port, string address, string path, uint bank) => Vcp.Burn(port, address, path, bank, status: null, cancel: System.Threading.CancellationToken.None);

  /// <summary>Programs specified chip with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="path">The path of the .hex image</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void Burn(string port, string address, string path, System.Threading.CancellationToken cancel) => Vcp.Burn(port, address, path, bank: null, status: null, cancel);

  /// <summary>Programs specified chip with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to program. Use bank value to enforce image bank number.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void Burn(string port, string address, string path, uint bank, System.Threading.CancellationToken cancel) => Vcp.Burn(port, address, path, bank, status: null, cancel);

  /// <summary>Programs specified chip with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to program. Use bank value to enforce image bank number.</param>
  /// <param name="status">The progress to report burn status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Burn(string port, string address, string path, uint bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel) =>
    Burn(port, address, path, (uint?)bank, status, cancel);

  /// <summary>Programs specified chip with the IHEX image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="storage">The storage of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to program. Use <c>null</c> to use CPU flash bank number from file.</param>
  /// <param name="status">The progress to report burn status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Burn(string port, string address, ImageIhexStorage storage, uint? bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    // Bank override rules are the same as for a path-loaded image, see LoadImage.
    var image = LoadImage(storage, bank);
    Vcp.Burn(port, address, image, status, cancel);
  }

  /// <summary>Programs specified chip with the image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program.</param>
  /// <param name="image">The image to program with.</param>
  /// <param name="status">The progress to report burn status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Burn(string port, string address, Image image, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    api.Burn(target, image, progress, cancel);
  }

  /// <summary>
  /// The image is loaded after the address is parsed, so a bad address fails before the file is
  /// read.
  /// </summary>
  private static void Burn(string port, string address, string path, uint? bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    var image = LoadImage(path, bank);
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    api.Burn(target, image, progress, cancel);
  }

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="path">The path of the .hex image.</param>
  public static void Verify(string port, string address, string path) => Vcp.Verify(port, address, path, bank: null, status: null, cancel: System.Threading.CancellationToken.None);

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to verify. Use bank value to enforce image bank number.</param>
  public static void Verify(string port, string address, string path, uint bank) => Vcp.Verify(port, address, path, bank, status: null, cancel: System.Threading.CancellationToken.None);

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void Verify(string port, string address, string path, System.Threading.CancellationToken cancel) => Vcp.Verify(port, address, path, bank: null, status: null, cancel);

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to verify. Use bank value to enforce image bank number.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void Verify(string port, string address, string path, uint bank, System.Threading.CancellationToken cancel) => Vcp.Verify(port, address, path, bank, status: null, cancel);

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="path">The path of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to verify. Use bank value to enforce image bank number.</param>
  /// <param name="status">The progress to report verify status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Verify(string port, string address, string path, uint bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel) =>
    Verify(port, address, path, (uint?)bank, status, cancel);

  /// <summary>Verifies chip's data with the .hex image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="storage">The storage of the .hex image.</param>
  /// <param name="bank">The CPU flash bank number to verify. Use <c>null</c> to use CPU flash bank number from file.</param>
  /// <param name="status">The progress to report verify status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Verify(string port, string address, ImageIhexStorage storage, uint? bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var image = LoadImage(storage, bank);
    Vcp.Verify(port, address, image, status, cancel);
  }

  /// <summary>Verifies chip's data with the image.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to verify.</param>
  /// <param name="image">The image to verify with.</param>
  /// <param name="status">The progress to report burn status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Verify(string port, string address, Image image, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    api.Verify(target, image, progress, cancel);
  }

  /// <summary>
  /// Loads with the same bank override rule as Burn, so verifying and burning one file with one
  /// bank compare the same bank layout.
  /// </summary>
  private static void Verify(string port, string address, string path, uint? bank, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var image = LoadImage(path, bank);
    Vcp.Verify(port, address, image, status, cancel);
  }

  /// <summary>Loads specified chip with the firmware.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program RAM of.</param>
  /// <param name="path">The path of the .hex file.</param>
  public static void Load(string port, string address, string path) => Load(port, address, path, System.Threading.CancellationToken.None);

  /// <summary>Loads specified chip with the firmware.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program RAM of.</param>
  /// <param name="path">The path of the .hex file.</param>
  /// <param name="cancel">The cancellation token to cancel operation.</param>
  public static void Load(string port, string address, string path, System.Threading.CancellationToken cancel) => Load(port, address, path, status: null, cancel);

  /// <summary>Loads specified chip with the firmware.</summary>
  ///
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to program RAM of.</param>
  /// <param name="path">The path of the .hex file.</param>
  /// <param name="status">The progress to report load status on.</param>
  /// <param name="cancel">Cancellation token to cancel operation.</param>
  public static void Load(string port, string address, string path, IProgress<(int, string)> status, System.Threading.CancellationToken cancel)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    // No bank override exists for Load; the image is used as the file gives it.
    var image = Image.Load(path);
    var progress = status == null
      ? new Progress()
      : new Progress(new ProgressAdapter(status).Report);

    api.Load(target, image, progress, cancel);
  }

  /// <summary>Invokes SCB reset.</summary>
  /// <param name="port">The port to use.</param>
  /// <param name="address">The VCP address of the chip to reset.</param>
  public static void Reset(string port, string address)
  {
    var api = CreateProgrammingApi(port);
    var target = new ChipInfo { Address = new VcpNetworkAddress(VcpAddress.Parse(address)) };
    // Reset takes no progress or cancellation and runs synchronously on the chip built from the
    // address.
    api.Reset(target);
  }

  /// <summary>
  /// Each call creates a new programming API, but the VCP transport comes from
  /// TransportHub.GetOrCreate, so calls on one port name share it.
  /// </summary>
  private static IProgrammingApi CreateProgrammingApi(string port) => new VcpProgrammingApi(Privito.Communication.TransportHub.GetOrCreate(port).GetVcpTransport());

  /// <summary>
  /// A bank given here is forced only onto a SingleImage. Any other image type keeps the bank
  /// numbers from the file, and a null bank leaves every image as loaded.
  /// </summary>
  private static Image LoadImage(string path, uint? bank)
  {
    var image = Image.Load(path);
    SetBank(image);
    return image;

    void SetBank(Image image)
    {
      if (bank.HasValue && image is SingleImage singleImage)
        singleImage.SetBankNumber(bank.Value);
    }
  }

  /// <summary>
  /// Same bank rule as the path overload, applied to an image read from storage.
  /// </summary>
  private static Image LoadImage(ImageIhexStorage storage, uint? bank)
  {
    var image = Image.Load(storage);
    SetBank(image);
    return image;

    void SetBank(Image image)
    {
      if (bank.HasValue && image is SingleImage singleImage)
        singleImage.SetBankNumber(bank.Value);
    }
  }

  /// <summary>
  /// Adapts the two-argument callback that Progress expects to the caller's IProgress of a
  /// (progress, step) tuple.
  /// </summary>
  private class ProgressAdapter
  {
    private readonly IProgress<(int Progress, string Step)> _status;

    public ProgressAdapter(IProgress<(int Progress, string Step)> status) => _status = status;

    public void Report(int progress, string step) => _status.Report((progress, step));
  }
}
