namespace Privito.Abstractions
{
    /// <summary>
    /// The device management type byte a chip reports; no code names a value.
    /// </summary>
    public enum DeviceManagementType : byte
    {
        None,
    }
}
