/*
 * Identity of a session peer: its MAC address, group, adaptor details, name, chip family, gender
 * and side.
 */
using Privito.Abstractions;
using Privito.Communication;

namespace Privito.Discovering;

public interface ISessionPartner
{
    MacAddress Mac { get; }
    ushort TGroup { get; }
    TAdaptorType TAdaptor { get; }
    string Name { get; }
    ChipFamily ChipFamily { get; }
    ChipGender Gender { get; }
    ChipSide Side { get; }
    TAdaptorDirection HdmiType { get; }
}
