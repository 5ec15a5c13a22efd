/*
 * Lists the HIF1 commands. Each command is tagged with a Hif1CommandInfo attribute that holds two
 * hex-digit strings (either may be null) and two integers. The enum values are plain implicit
 * integers, so all command-specific data sits in the attributes. The final block adds alternate
 * names, each equal to a member above it.
 */
namespace Privito.Communication.Hif1
{
    /// <summary>
    /// Members take implicit values 0 through 32 in declaration order. Inserting or reordering a
    /// tagged member therefore renumbers every member after it. The aliases follow automatically
    /// because they refer to members by name.
    /// </summary>
    public enum Hif1CommandType
    {
        [Hif1CommandInfo("E9ABABAB", "D9ABABAB", 4, 0)]
        EpromWriteSetAddress,

        [Hif1CommandInfo("E9BCBCBC", "D9BCBCBC", 4, 0)]
        EpromWriteFastSetAddress,

        [Hif1CommandInfo("EA", "DA", 4, 0)]
        EpromWrite,

        [Hif1CommandInfo("EBEFEFEF", "DBEFEFEF", 0, 0)]
        EpromWriteStop,

        [Hif1CommandInfo("EC", "DC", 4, 0)]
        EpromReadSetAddress,

        /// <summary>
        /// This is the only attribute given a fifth argument, set to false; every other member
        /// omits it.
        /// </summary>
        [Hif1CommandInfo("ED", "DD", 0, 4, false)]
        EpromRead,

        [Hif1CommandInfo("EE", "DE", 0, 0)]
        EpromReadStop,

        [Hif1CommandInfo("EFEEEEEEEEEEEEEE", "DFEEEEEEEEEEEEEE", 0, 0)]
        EpromErase,

        [Hif1CommandInfo("18", "98", 1, 0)]
        SafeBurnStart,

        [Hif1CommandInfo("19", "99", 0, 0)]
        SafeBurnStartValidation,

        /// <summary>
        /// The first string is null here, as on ReadRegRemoteSetAddress and ReadRegRemote.
        /// MemoryWriteProtection and ReadRegLocal instead have a null second string.
        /// </summary>
        [Hif1CommandInfo(null, "1E", 0, 1)]
        SafeBurnSupport,

        [Hif1CommandInfo("C040404040404040", "D050505050505050", 0, 0)]
        Reset,

        [Hif1CommandInfo("F8", null, 1, 0)]
        MemoryWriteProtection,

        [Hif1CommandInfo("F902", "C902", 0, 4)]
        GetMemoryWriteProtection,

        [Hif1CommandInfo("F5", "C5", 1, 4)]
        GetFirmwareInfo,

        [Hif1CommandInfo("F602", "C602", 0, 5)]
        GetBer,

        [Hif1CommandInfo("F603", "C603", 0, 1)]
        GetLinkStatus,

        [Hif1CommandInfo("F604", "C604", 0, 1)]
        GetHdmiStatus,

        [Hif1CommandInfo("F605", "C605", 0, 1)]
        GetOperationMode,

        [Hif1CommandInfo("F607", "C607", 0, 4)]
        GetCableLength,

        [Hif1CommandInfo("F608", "C608", 0, 4)]
        GetMse,

        [Hif1CommandInfo("F60B", "C60B", 0, 1)]
        GetHpd5Volt,

        [Hif1CommandInfo("F906", "C906", 0, 4)]
        GetMaxError,

        [Hif1CommandInfo("F80600", "C80600", 0, 0)]
        ClearMaxError,

        [Hif1CommandInfo("E8", null, 4, 4)]
        ReadRegLocal,

        [Hif1CommandInfo(null, "D3", 4, 0)]
        ReadRegRemoteSetAddress,

        [Hif1CommandInfo(null, "D8", 0, 4)]
        ReadRegRemote,

        [Hif1CommandInfo("E6", "D6", 4, 0)]
        WriteRegSetAddress,

        [Hif1CommandInfo("E7", "D7", 4, 0)]
        WriteReg,

        [Hif1CommandInfo("12", "92", 2, 3)]
        ReadHdcdLoadBuffer,

        /// <summary>
        /// ReadHdcd and WriteHdcdLoadBuffer are the only members whose two strings are identical.
        /// </summary>
        [Hif1CommandInfo("15", "15", 1, 4)]
        ReadHdcd,

        [Hif1CommandInfo("14", "14", 5, 0)]
        WriteHdcdLoadBuffer,

        [Hif1CommandInfo("13", "93", 2, 0)]
        WriteHdcd,

        // The names the 008 command classes use; each is the member above that its command sends.
        EPROM_WRITE_COMMAND = EpromWriteSetAddress,
        /// <summary>
        /// Each alias has the same integer as its target, so == and switch treat both names as one
        /// value, and ToString or GetName on it may return either name. Only the target's field
        /// carries Hif1CommandInfo; reading attributes through an alias field finds none.
        /// </summary>
        EPROM_WRITE_FAST_COMMAND = EpromWriteFastSetAddress,
        EPROM_WRITE_WRITE = EpromWrite,
        EPROM_WRITE_STOP = EpromWriteStop,
        EPROM_READ_COMMAND = EpromReadSetAddress,
        EPROM_READ_READ = EpromRead,
        EPROM_READ_STOP = EpromReadStop,
        EPROM_ERASE_COMMAND = EpromErase,
        RESET_COMMAND = Reset,
        MEMORY_WRITE_PROTECTION = MemoryWriteProtection,
        GetWriteProtectionStatus = GetMemoryWriteProtection,
        GET_INFO = GetFirmwareInfo,
        GetHpd5VStatus = GetHpd5Volt,
        GET_MSE = GetMse,
        GET_MAX_ERROR = GetMaxError,
        CLEAR_MAX_ERROR = ClearMaxError,
        GetBER = GetBer,
        Read_Reg_Local = ReadRegLocal,
        Read_Reg_Remote_SetAddress = ReadRegRemoteSetAddress,
        Read_Reg_Remote = ReadRegRemote,
        Write_Reg_SetAddress = WriteRegSetAddress,
        Write_Reg = WriteReg,
        SAFE_BURN_START = SafeBurnStart,
        SAFE_BURN_START_VALIDATION = SafeBurnStartValidation,
        GET_SAFE_BURN_SUPPORT = SafeBurnSupport,
        GET_LINK = GetLinkStatus,
        GET_HDMI_STATUS = GetHdmiStatus,
        GET_OPERATION_MODE = GetOperationMode,
        Cable_Length = GetCableLength
    }
}
