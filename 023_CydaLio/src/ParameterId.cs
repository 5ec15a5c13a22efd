/*
 * Names every positional argument kind that the ArgumentsVariant attributes on CommandId list in
 * order. Port and Command lead most of those sequences.
 */
namespace CydaLio
{
    public enum ParameterId
    {
        Port,
        Command,
        DeviceAddress,
        Mac,
        Tpg,
        SubsystemId,
        RegAddress,
        RegValue,

        LeafAddress,
        LeafSize,
        LeafParameter,
        LeafData,

        Filename,
        Bank,
        FilenameOrBank,
        Size,

        WaitTimeout,
        InternalPort,
        RawData,
        ExpectedResponseLength,
        MacAddressess,
        BinaryFile,
        BinaryData,
        VariableArguments,
        ServerAddress,
        PayloadId,
        Payload
    }
}
