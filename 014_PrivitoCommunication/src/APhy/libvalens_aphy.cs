/*
 * Declares the managed entry points into the native library named by LIB and adds a few small
 * managed helpers. The functions cover register and byte access, subsystem and FIFO setup, I2C
 * adapters, UART, an IP-based application transport, logging, reset-config packing, message
 * framing, timestamp serialization and EEPROM transfers. Functions that act on a device take an
 * opaque IntPtr, or a struct passed by ref, obtained from an earlier create call in this class,
 * and most report failure through a returned status enum rather than an exception. Three wrappers
 * copy native char pointers into managed strings. Three lookups at the end map a native handle
 * back to the address stored by a managed connection registry.
 */
using System;
using System.Runtime.InteropServices;
using Privito.Communication.Acmp;

#pragma warning disable IDE1006  // Naming rule violation: These words must not contain lower-case characters
namespace Privito.Communication.APhy {
/// <summary>
/// Every member is static, so the class is used without an instance.
/// </summary>
public class libvalens_aphy {
    /// <summary>
    /// Every DllImport here names this library. The runtime probes platform-specific file names
    /// built from it, such as adding a .dll or .so extension. Cdecl on each import must match the
    /// native exports: it has no effect on x64, but a mismatch on 32-bit x86 leaves the stack
    /// unbalanced.
    /// </summary>
    public const string LIB = "libvalens_aphy";

    /// <summary>
    /// Writes one 32-bit value at a 32-bit address through an acmp handle. The native status comes
    /// back unchanged, so callers must check it themselves.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_rif_reg(IntPtr pAcmp, UInt32 address, UInt32 data);

    /// <summary>
    /// The marshaller passes only a pointer to pRegs, not its length. regsCount is the sole bound
    /// the native side sees, so it must not exceed pRegs.Length. [In] marks the array as input
    /// only.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_rif_reg_range(IntPtr pAcmp, UInt32 baseAddress, UInt32 regsCount,
[In] UInt32[] pRegs);

    /// <summary>
    /// The ref passes the address of the caller's variable, which the native side writes. Check the
    /// returned status before using the value.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_rif_reg(IntPtr pAcmp, UInt32 address, ref UInt32 pData);

    /// <summary>
    /// [In][Out] makes the values written by native code visible in the managed array after the
    /// call. The caller allocates it first: regsCount 4 needs at least a UInt32[4].
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_rif_reg_range(IntPtr pAcmp, UInt32 baseAddress, UInt32 regsCount,
    [In] [Out] UInt32[] pRegs);

    /// <summary>
    /// Takes a list of RegInfo records instead of a contiguous range. Here the count follows the
    /// array, unlike the range functions, and it must still not exceed the array length. RegInfo's
    /// field layout must match the native struct exactly.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_rif_registers(IntPtr pAcmp, [In] [Out] RegInfo[] pRegsArray,
UInt32 countOfRegs);

    /// <summary>
    /// Write counterpart of the RegInfo read. [In] only, so nothing the native side changes in the
    /// records is copied back.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_rif_registers(IntPtr pAcmp, [In] RegInfo[] pRegsArray,
 UInt32 countOfRegs);

    /// <summary>
    /// Same pattern as the rif functions, but the address is a UInt16. Addresses above 0xFFFF
    /// cannot be expressed through this family.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_acmd_reg(IntPtr pAcmp, UInt16 address, UInt32 data);

    /// <summary>
    /// The base address is 16 bits wide. The regsCount bound on pRegs is the same as for the rif
    /// range write.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_acmd_reg_range(IntPtr pAcmp, UInt16 baseAddress, 
UInt32 regsCount, [In] UInt32[] pRegs);

    /// <summary>
    /// Single 16-bit-address read. The result lands in the ref variable, and the returned status
    /// should be checked before using it.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_acmd_reg(IntPtr pAcmp, UInt16 address, ref UInt32 pData);

      /// <summary>
      /// The caller preallocates pRegs with at least regsCount elements, and the native side fills
      /// it in place.
      /// </summary>
      [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_acmd_reg_range(IntPtr pAcmp, UInt16 baseAddress, UInt32 regsCount,
    [In] [Out] UInt32[] pRegs);

    /// <summary>
    /// Paired with acmp_destroy_subsystem. Neither returns anything, so failures in either are not
    /// visible from managed code.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void acmp_init_subsystem();

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void acmp_destroy_subsystem();

    /// <summary>
    /// With no CharSet given, devName is marshalled as a null-terminated ANSI string. The returned
    /// IntPtr is the pAcmp argument for the other acmp_ functions and is released with
    /// acmp_destroy.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr acmp_get_or_create(string devName, Byte logAddr, Byte phyAddr, UInt16 rate,
AcmpModeEnum mode);

    /// <summary>
    /// Same as acmp_get_or_create except that no AcmpModeEnum is passed in. acmp_get_mode reads the
    /// mode the handle ended up with.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr acmp_get_or_create_auto(string devName, Byte logAddr, Byte phyAddr, UInt16 rate);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void acmp_destroy(IntPtr pAcmp);

    /// <summary>
    /// Fills both address bytes through the refs and returns a bool. A bool return uses the default
    /// interop marshalling as a 4-byte integer, where nonzero means true.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool acmp_parse_i2c_pair(string pStr, ref Byte pLogicalAddr, ref Byte pPhysicalAddr);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern AcmpModeEnum acmp_get_mode(IntPtr pAcmp);

    /// <summary>
    /// Returns a ChipIdEnum directly, with no status. acmp_update_product_id is the variant that
    /// reports a status.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern ChipIdEnum acmp_get_product_id(IntPtr pAcmp);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum acmp_update_product_id(IntPtr pAcmp);

    /// <summary>
    /// Private raw import. EntryPoint maps it to the native export so the public wrapper below can
    /// use the export's name.
    /// </summary>
    [DllImport(LIB, EntryPoint = "product_id2str", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr product_id2str_native(UInt32 productId);

    /// <summary>
    /// PtrToStringAnsi copies the native text into a new managed string and returns null for
    /// IntPtr.Zero. It does not free the native buffer, which stays with the library.
    /// </summary>
    public static string product_id2str(UInt32 productId) {
        return Marshal.PtrToStringAnsi(product_id2str_native(productId));
    }

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool product_id_is_des(UInt32 productId);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool product_id_is_ser(UInt32 productId);

    /// <summary>
    /// Byte-level write. dataSize is how many bytes the native side reads from pData, so it must
    /// not exceed pData.Length.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum acmp_write(IntPtr pAcmp, UInt32 regAddr, UInt32 dataSize, 
[In] Byte[] pData);

    /// <summary>
    /// The caller allocates pData with at least dataSize bytes, and the native side fills it in
    /// place.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum acmp_read(IntPtr pAcmp, UInt32 regAddr, UInt32 dataSize,
    [In] [Out] Byte[] pData);

    /// <summary>
    /// Byte-level write over the 16-bit acmd address space. dataSize bounds pData in the same way
    /// as for acmp_write.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum acmp_write_acmd(IntPtr pAcmp, UInt16 regAddr, UInt32 dataSize, 
[In] Byte[] pData);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum acmp_read_acmd(IntPtr pAcmp, UInt16 regAddr, UInt32 dataSize, 
    [In] [Out] Byte[] pData);

    /// <summary>
    /// FIFO write with the same buffer and size contract as acmp_write. Only dataSize bytes of
    /// pBytesArray are passed.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_write_fifo(IntPtr pAcmp, UInt32 regAddr, UInt32 dataSize,
[In] Byte[] pBytesArray);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum acmp_read_fifo(IntPtr pAcmp, UInt32 regAddr, UInt32 dataSize, 
[In] [Out] Byte[] pData);

    /// <summary>
    /// Takes no handle, so this timeout is not tied to any single connection.
    /// aphy_settings_get_response_timeout_ms reads the current value back.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void aphy_settings_set_response_timeout_ms(UInt32 timeout);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern UInt32 aphy_settings_get_response_timeout_ms();

    /// <summary>
    /// [In] ref passes a pointer to the caller's VersionInfo for reading only. The three bytes form
    /// the version it is compared against, for example (1, 2, 0).
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool ver_gr_or_eq([In] ref VersionInfo pVersion, Byte majorVal, Byte minorVal, Byte patchVal);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool ver_less([In] ref VersionInfo pVersion, Byte majorVal, Byte minorVal, Byte patchVal);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool ver_eq([In] ref VersionInfo pVersion, Byte majorVal, Byte minorVal, Byte patchVal);

    /// <summary>
    /// Builds a VersionInfo from two raw register values. The struct must be a variable passed by
    /// ref so the native writes reach the caller.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void aphy_common_parse_fw_version(UInt32 fwInfoReg, UInt32 fwInfoExtReg,
[In] [Out] ref VersionInfo pFwVersion);

    /// <summary>
    /// Both device names marshal as ANSI strings. The returned handle is released with
    /// aphy_native_destroy.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr aphy_native_create(string i2cDevName, Byte logAddr, Byte phyAddr, UInt16 i2cRate,
    string spiDevName, UInt16 spiRate);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void aphy_native_destroy(IntPtr pHandle);

    /// <summary>
    /// Takes a handle named pApi together with a flag that selects whether the FIFO is flushed
    /// during init.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum va70xx_native_chip_fifo_init(IntPtr pApi, bool bFlushFifo);

    /// <summary>
    /// Returns a plain int rather than NativeStatusEnum, so its value cannot be compared with the
    /// status enum.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern int va70xx_native_fifo_init(IntPtr pHandle);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void va70xx_native_fifo_destroy(IntPtr pHandle);

    /// <summary>
    /// Only vcpRequestSize bytes of the request are sent. pVcpResponse must be preallocated with
    /// vcpResponseBufferSize no larger than its Length. pActualVcpResponseSize receives the bytes
    /// written: with a 256-byte buffer and a result of 40, only pVcpResponse[0..39] hold the
    /// response.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern FifoExchangeCodeEnum va70xx_native_fifo_exchange(IntPtr pHandle, 
[In] Byte[] pVcpRequest, UInt32 vcpRequestSize,
    [In] [Out] Byte[] pVcpResponse, UInt32 vcpResponseBufferSize, ref UInt32 pActualVcpResponseSize);

    /// <summary>
    /// pFwVersion, pResult and pResultSize are all passed by ref. After the call the caller reads
    /// the record and pResultSize from its own variables.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void get_des_available_modes([In] [Out] ref VersionInfo pFwVersion, 
    TwoBitsStrapsEnum cableStraps, [In] [Out] ref StrapsRecord pResult, ref Byte pResultSize);

    /// <summary>
    /// Serializer-side counterpart, which also takes the chip id that the deserializer version does
    /// not.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void get_ser_available_modes(ChipIdEnum chipId,
    [In] [Out] ref VersionInfo pFwVersion, TwoBitsStrapsEnum cableStraps, [In] [Out] ref StrapsRecord pResult,
ref Byte pResultSize);

    /// <summary>
    /// Five values come back through refs, and C# requires each to be assigned before the call. ref
    /// Boolean marshals by default as a pointer to a 4-byte integer.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum get_gear_info_native(IntPtr pAcmp, 
    APhyPortEnum aphyPort,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Deserializer-specific variant with the same port argument and outputs.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum get_des_gear_info_native(IntPtr pAcmp, APhyPortEnum aphyPort,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Serializer variant, which has no APhyPortEnum parameter.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum get_ser_gear_info_native(IntPtr pAcmp,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Uart is a struct passed by ref with [In][Out], so native changes to it are copied back. Keep
    /// one Uart variable from uart_create and pass that same variable to every uart call.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum uart_get_product_id([In] [Out] ref Uart pUart, ref ChipIdEnum pChipId);

    /// <summary>
    /// Gear query over UART. The outputs match get_gear_info_native, but the device is reached
    /// through the Uart struct instead of an acmp handle.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum get_gear_info_native_uart([In] [Out] ref Uart pUart, 
    APhyPortEnum aphyPort,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Deserializer variant over UART.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum get_des_gear_info_native_uart([In] [Out] ref Uart pUart, 
    APhyPortEnum aphyPort,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Serializer variant over UART, without a port argument.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum get_ser_gear_info_native_uart([In] [Out] ref Uart pUart,
    ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref Boolean pVirtualStrap,
    ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps);

    /// <summary>
    /// Paired with i2c_destroy_adapters. Both return a status.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum i2c_init_adapters();

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum i2c_destroy_adapters();
    
    /// <summary>
    /// The baud rate unit is kHz, held in a UInt16.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum i2c_set_baudrate(IntPtr pAdapter, UInt16 i2cBaudrateKHz);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern NativeStatusEnum i2c_get_baudrate(IntPtr pAdapter, ref UInt16 pI2cBaudrateKHz);

    /// <summary>
    /// The status comes back through the ref while the adapter handle is the return value. Both
    /// must be checked, and the handle is released with i2c_destroy_adapter.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr i2c_get_or_create_adapter(string devName, UInt16 i2cBaudrateKHz,
        ref NativeStatusEnum pStatus);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_destroy_adapter(IntPtr handle);

    /// <summary>
    /// msgLen is a ushort, so a single call can send at most 65535 bytes. It must not exceed the
    /// array length.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_write(IntPtr pAdapter, Byte addr, 
[In] Byte[] pBytesArray, ushort msgLen);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_read(IntPtr pAdapter, Byte addr, 
[In] [Out] Byte[] pReadBytesArray, ushort readDataLen);
        
    /// <summary>
    /// Performs a write of bytesToWriteLen bytes and a read of readDataLen bytes in one native
    /// call. The read buffer is preallocated by the caller.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_write_read(IntPtr pAdapter, Byte addr, 
[In] Byte[] pBytesToWriteArray, ushort bytesToWriteLen, [In] [Out] Byte[] pReadBytesArray, ushort readDataLen);

    /// <summary>
    /// Same signature as i2c_adapter_write_read. The difference lies entirely in native code.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_write_read_err_is_possible(IntPtr pAdapter, Byte addr, 
[In] Byte[] pBytesToWriteArray, ushort bytesToWriteLen, [In] [Out] Byte[] pReadBytesArray, ushort readDataLen);

    /// <summary>
    /// The caller allocates an array of maxAdaptersCount entries. The native side fills it and
    /// stores the number it wrote in pAdaptersCount.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_get_available_adapters_info([In] [Out] I2cAdapterInfo[] pAdaptersArray,
    UInt32 maxAdaptersCount, ref UInt32 pAdaptersCount);

    /// <summary>
    /// regAddrSize and regValueSize are byte widths that apply to every record in pRegsArray.
    /// countOfRegs must not exceed the array length.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_write_regs(IntPtr pAdapter, Byte slaveAddr, 
    Byte regAddrSize, Byte regValueSize, [In] I2cRegInfo[] pRegsArray, UInt32 countOfRegs);

    /// <summary>
    /// Same record contract as the write. [In][Out] lets the values read back appear in the
    /// caller's I2cRegInfo array.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum i2c_adapter_read_regs(IntPtr pAdapter, Byte slaveAddr,
    Byte regAddrSize, Byte regValueSize, [In] [Out] I2cRegInfo[] pRegsArray, UInt32 countOfRegs);

    /// <summary>
    /// The file name is marshalled as an ANSI string for the duration of the call.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_init_defaults(string filename);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_set_filename_ptr(string filename);

    [DllImport(LIB, EntryPoint = "logging_get_filename", CallingConvention = CallingConvention.Cdecl)] 
    private static extern IntPtr logging_get_filename_native();

    /// <summary>
    /// Same copy-only conversion as product_id2str. A null result means the native side returned
    /// IntPtr.Zero.
    /// </summary>
    public static string logging_get_filename() {
        return Marshal.PtrToStringAnsi(logging_get_filename_native());
    }

    /// <summary>
    /// file and line let callers tag a message with its source location. All text arguments marshal
    /// as ANSI strings.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_add_message(LogSeverityEnum severity, string file, Int32 line, string fmt);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_destroy();

    /// <summary>
    /// The log size limit is in kilobytes, and rollupCount is a ushort.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_set_rollup(UInt32 sizeLimitKb, ushort rollupCount);

    /// <summary>
    /// outputBitmask is a flag enum, so several outputs can be combined in one call. The severities
    /// are given as text.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_set_severity(LogOutputFlagEnum outputBitmask, string severitiesInput);

    /// <summary>
    /// Returns whether the native side accepted the format for that output.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool logging_set_format(LogOutputIdEnum output, string format);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void logging_set_severity_color(LogSeverityEnum severity, string color);

    /// <summary>
    /// Passes two raw boot mode bytes to the device behind the acmp handle.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum set_bootstrap_mode_va70xx(IntPtr pAcmp, Byte bootMode0, Byte bootMode1);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum run_sw_warm_reset_va70xx(IntPtr pAcmp);

    /// <summary>
    /// Another handle-plus-ref-status creator. pIpAddress is an ANSI string and udpPort a UInt16,
    /// and the handle is released with app_transport_destroy.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr app_transport_get_or_create(string pIpAddress, UInt16 devId, UInt16 udpPort,
ref AppTransportStatusEnum pStatus);

    /// <summary>
    /// Sends dataSize bytes of pData, and the outcome comes back as AppTransportStatusEnum.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern AppTransportStatusEnum app_transport_send(IntPtr pTransport, [In] Byte[] pData, UInt32 dataSize);

    /// <summary>
    /// The buffer is preallocated with bufferSize no larger than its Length, and pReceivedSize
    /// gives the valid byte count. timeoutMs is signed, unlike the other timeouts here.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern AppTransportStatusEnum app_transport_receive(IntPtr pTransport, [In] [Out] Byte[] pBuffer,
UInt32 bufferSize, ref UInt32 pReceivedSize, Int32 timeoutMs);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern AppTransportStatusEnum app_transport_destroy(IntPtr pTransport);

    /// <summary>
    /// Converts three raw register values into a ResetConfig held in the caller's variable.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void reset_config_unpack_va7044(UInt32 actualRegValue, UInt32 ovdRegValue, 
UInt32 selRegValue, [In] [Out] ref ResetConfig pConfig);

    /// <summary>
    /// Reverse of unpack. It yields only the two override and select register values and no actual
    /// value.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void reset_config_pack_va7044([In] ref ResetConfig pConfig, ref UInt32 pOvdRegValue,
ref UInt32 pSelRegValue);

    /// <summary>
    /// Fills caller-allocated RegInfo records, and the count must not exceed the array length.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum reset_config_fill_regs_va7044([In] [Out] RegInfo[] pRegsArray,
                                        UInt32 countOfRegs);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum reset_fill_regs_va7044([In] [Out] RegInfo[] pRegsArray,
                                        UInt32 countOfRegs);

    /// <summary>
    /// Same unpack contract as the va7044 version, applied to va7031 registers.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void reset_config_unpack_va7031(UInt32 actualRegValue, UInt32 ovdRegValue, 
UInt32 selRegValue, [In] [Out] ref ResetConfig pConfig);

    /// <summary>
    /// Same pack contract as the va7044 version.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void reset_config_pack_va7031([In] ref ResetConfig pConfig, ref UInt32 pOvdRegValue, 
ref UInt32 pSelRegValue);

    /// <summary>
    /// Same fill contract as the va7044 version.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum reset_config_fill_regs_va7031([In] [Out] RegInfo[] pRegsArray,
                                        UInt32 countOfRegs);

    /// <summary>
    /// Same fill contract as reset_fill_regs_va7044.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum reset_fill_regs_va7031([In] [Out] RegInfo[] pRegsArray,
                                        UInt32 countOfRegs);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void rif_reset_parser(IntPtr pRif);

    /// <summary>
    /// ref Byte passes the address of one byte. Passing ref payload[0] gives the native side the
    /// start of the array. actualSize receives the serialized length, which fits only if outSize is
    /// large enough.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern int rif_serialize(ref Byte pPayload, UInt32 payloadSize, RifMsgTypeEnum type, 
        [In] [Out] Byte[] pOut, UInt32 outSize, ref UInt32 actualSize, Boolean addTailStub);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void rif_run_parser(IntPtr pRif);

    /// <summary>
    /// Both the pRif argument and the return value marshal with the default Boolean conversion.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool rif_is_valid_for_atomic_message(IntPtr pRif, Boolean allowDamagedRifMsg);

    /// <summary>
    /// Reads a timestamp from size bytes that start at the referenced byte, writes it through the
    /// ref UInt64 and returns an int code.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern int fwlog_timestamp_deserialize(ref UInt64 timestampUs, ref Byte bytes, UInt32 size);

    /// <summary>
    /// The caller passes ref buffer[0] and the buffer's size. actualSize reports how many bytes
    /// were written.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern int fwlog_timestamp_serialize(
        ref Byte bytes, UInt32 size, UInt64 timestampUs, ref UInt32 actualSize);

    /// <summary>
    /// Payload input uses the same ref-first-byte pattern. The output goes to the preallocated pOut
    /// with its length in pActualOutSize.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] 
    public static extern int fwlog_add_timestamp(ref Byte pPayload, UInt32 payloadSize,
        [In] [Out] Byte[] pOut, UInt32 outSize, ref UInt32 pActualOutSize);

    /// <summary>
    /// pFile, pTotalCount and pTotalSize are all refs, so native code can change them. Callers keep
    /// them in variables that persist across repeated calls.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void fwlog_stream_save_handler(RifMsgTypeEnum type,
        [In] byte[] pLogPayload, UInt32 logPayloadSize,
        ref int pFile,
        ref UInt32 pTotalCount, ref UInt32 pTotalSize);

    /// <summary>
    /// Returns the Uart struct by value, copied into managed memory, with the status in the ref.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern Uart uart_create(string devName, UInt32 rate, ref NativeStatusEnum pStatus);

    /// <summary>
    /// Takes the same Uart variable by ref that the other uart calls used.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum uart_destroy([In][Out] ref Uart pUart);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum uart_write_reg(
        [In][Out] ref Uart pUart, UInt32 address, UInt32 data);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern NativeStatusEnum uart_read_reg(
        [In][Out] ref Uart pUart, UInt32 address, ref UInt32 pData);

    /// <summary>
    /// AcmpI2cMaster state lives in the caller's variable. Pass that same variable by ref to every
    /// later va7031_acmp_ call so the state carries across calls.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_init([In][Out] ref AcmpI2cMaster pSelf, I2cAcmpBitRateEnum bitrate);

    /// <summary>
    /// Reports through the ref status and takes a timeout. The function itself returns nothing.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_start_write([In][Out] ref AcmpI2cMaster pSelf, 
Byte address, ref CyletraReturnEnum status, UInt32 timeout);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_start_read([In][Out] ref AcmpI2cMaster pSelf, 
Byte address, ref CyletraReturnEnum status, UInt32 timeout);

    /// <summary>
    /// dataBuff is a ref to the first byte of the destination, and length bounds it. The UInt32
    /// result is a count reported by the native side.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 va7031_acmp_read_data([In][Out] ref AcmpI2cMaster pSelf,
        ref Byte dataBuff, UInt32 length, ref CyletraReturnEnum status, UInt32 timeout);

    /// <summary>
    /// Mirrors the read, with dataBuff as the source of length bytes.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 va7031_acmp_write_data([In][Out] ref AcmpI2cMaster pSelf, 
        ref Byte dataBuff, UInt32 length, ref CyletraReturnEnum status, UInt32 timeout);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_stop_read([In][Out] ref AcmpI2cMaster pSelf, 
        ref CyletraReturnEnum status, UInt32 timeout);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_stop_write([In][Out] ref AcmpI2cMaster pSelf, 
        ref CyletraReturnEnum status, UInt32 timeout);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_flush_rxfifo([In][Out] ref AcmpI2cMaster pSelf);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_flush_txfifo([In][Out] ref AcmpI2cMaster pSelf);

    /// <summary>
    /// Returns the size as a UInt32 and takes the master state by ref like the other calls.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 va7031_acmp_get_txfifo_size([In][Out] ref AcmpI2cMaster pSelf);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 va7031_acmp_get_rxfifo_size([In][Out] ref AcmpI2cMaster pSelf);

    /// <summary>
    /// Creates a handle for EEPROM access from the device name, the address bytes and a host rate.
    /// It is released with va7031_acmp_destroy_eeprom.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr va7031_acmp_create_eeprom(string devName,
        Byte logicalAddr, Byte physicalAddr, Byte eepromAddress, UInt16 i2cHostRate);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern CyletraReturnEnum va7031_acmp_init_eeprom(IntPtr pSelf);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void va7031_acmp_destroy_eeprom(IntPtr pSelf);

    /// <summary>
    /// Writes dataSize bytes of pBytesArray starting at memoryAddress. The result is a status enum.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern CyletraReturnEnum va7031_acmp_write_eeprom(IntPtr pSelf, 
        UInt32 memoryAddress, [In] Byte[] pBytesArray, UInt32 dataSize);

    /// <summary>
    /// The caller preallocates pBytesArray with at least dataSize bytes.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern CyletraReturnEnum va7031_acmp_read_eeprom(IntPtr pSelf, 
        UInt32 memoryAddress,  [In] [Out] Byte[] pBytesArray, UInt32 dataSize);

    /// <summary>
    /// Starts a split transfer on an IntPtr pSelf handle, and the outcome comes back through the
    /// ref status.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void startRead(IntPtr pSelf, UInt32 address, ref CyletraReturnEnum status);

    /// <summary>
    /// Uses the same ref-first-byte buffer pattern as va7031_acmp_read_data and returns a UInt32
    /// count.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 contRead(IntPtr pSelf, ref Byte dataBuff, UInt32 length, ref CyletraReturnEnum status);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void stopRead(IntPtr pSelf, ref CyletraReturnEnum status);

    /// <summary>
    /// Write-side counterpart of startRead, also taking pSelf and a memory address.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void startWrite(IntPtr pSelf, UInt32 address, ref CyletraReturnEnum status);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void acknowledgePolling(IntPtr pSelf, ref CyletraReturnEnum status);

    /// <summary>
    /// Takes length bytes starting at the referenced byte and returns a UInt32 count.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 contWrite(IntPtr pSelf, ref Byte dataBuff, UInt32 length, ref CyletraReturnEnum status);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern void stopWrite(IntPtr pSelf, ref CyletraReturnEnum status);

    [DllImport(LIB, EntryPoint = "trace_cyletra_status", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr trace_cyletra_status_native(CyletraReturnEnum status);

    /// <summary>
    /// Converts a status to text with the same copy-only behaviour as product_id2str.
    /// </summary>
    public static string trace_cyletra_status(CyletraReturnEnum status) {
        return Marshal.PtrToStringAnsi(trace_cyletra_status_native(status));
    }

    /// <summary>
    /// The flag is passed straight to native code, and the bool result reports whether init
    /// succeeded.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool privito_aphy_init(bool nonBlockingAppTransportMode);

    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool privito_aphy_destroy();

    /// <summary>
    /// Returns an APhySdkVersion struct by value. Its layout must match the native struct.
    /// </summary>
    [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
    public static extern APhySdkVersion aphy_sdk_version();

    /// <summary>
    /// Looks the handle up in AcmpConnection's registry. An unknown handle yields AcmpAddress's
    /// default value rather than an exception.
    /// </summary>
    public static AcmpAddress GetAcmpAddressByHandle(IntPtr handle) {
        if (!AcmpConnection.TryGetConnectionByHandle(handle, out var cn)) return default(AcmpAddress);
        return cn.Address;
    }
    /// <summary>
    /// Same lookup against the FIFO connection registry, which is separate, so a plain acmp handle
    /// is not found here.
    /// </summary>
    public static AcmpAddress GetAcmpFifoAddressByHandle(IntPtr handle) {
        if (!AcmpFifoConnection.TryGetConnectionByHandle(handle, out var cn)) return default(AcmpAddress);
        return cn.Address;
    }
    /// <summary>
    /// EEPROM variant that returns AcmpEepromAddress, with its default value for handles the
    /// registry does not know.
    /// </summary>
    public static AcmpEepromAddress GetAcmpEepromAddressByHandle(IntPtr handle) {
        if (!AcmpEepromConnection.TryGetConnectionByHandle(handle, out var cn)) return default(AcmpEepromAddress);
        return cn.Address;
    }
}
} // namespace Privito.Communication.APhy
#pragma warning restore IDE1006  // Naming rule violation: These words must not contain lower-case characters
