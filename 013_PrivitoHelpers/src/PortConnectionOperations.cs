/*
 * Performs register reads and writes on a PortConnection, choosing the transport by the port's
 * protocol. The Dbg methods always go through the port's debug API. The generic ReadReg and
 * WriteReg try Dbg first, then HIF1 on the local chip address, and otherwise use the VCP form with
 * a fixed address string. Overloads that take a register name parse it as a RegUri, look up its
 * definition in the IRegDatabase and forward the numeric address. Overloads that take a Reg or
 * RegDefinition only pass on its Address. Reads may select one field of a register, but writes
 * must name the whole register.
 */
#nullable disable

using System;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using Privito.Communication;
using Privito.Communication.Hif1;
using Privito.Communication.Vcp;
using Privito.Regs;

using HexString = Privito.Common.HexString;

namespace Privito.Helpers;

internal static class PortConnectionOperations
{
  internal static bool SupportsDbg(PortConnection port) => port.Protocol == ProtocolType.Dbg;

  internal static uint DbgRead(PortConnection port, uint reg) => port.CreateDbgApi().ReadReg(reg);

  /// <summary>
  /// When the RegUri names a field, the whole register is read and the field is extracted from it.
  /// For a "reg.field" string the result is the field value, not the raw register value.
  /// </summary>
  internal static uint DbgRead(PortConnection port, string reg, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    var regDef = database.GetReg(regUri);

    var value = port.DbgRead(regDef.Address);
    if (!regUri.FieldExists)
      return value;

    var fieldDef = regDef.Fields[regUri.Field];
    return fieldDef.ExtractFieldValue(value);
  }

  internal static uint DbgRead(PortConnection port, RegDefinition reg) => port.DbgRead(reg.Address);

  /// <summary>
  /// Overwrites reg.Value in place with the value read at its definition's address, so the caller's
  /// Reg object carries the result.
  /// </summary>
  internal static void DbgRead(PortConnection port, Reg reg) => reg.Value = port.DbgRead(reg.Definition);

  internal static byte[] DbgReadData(PortConnection port, uint address, uint length) => port.CreateDbgApi().ReadRegsData(address, length);

  internal static void DbgWrite(PortConnection port, uint reg, uint value) => port.CreateDbgApi().WriteReg(reg, value);

  /// <summary>
  /// A "reg.field" URI throws before any database lookup or bus access, because this method only
  /// writes whole register values.
  /// </summary>
  internal static void DbgWrite(PortConnection port, string reg, uint value, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    if (regUri.FieldExists)
      throw new ArgumentException("Writing register using 'reg.field' notation is not allowed");

    var regDef = database.GetReg(regUri);
    port.DbgWrite(regDef.Address, value);
  }

  internal static void DbgWrite(PortConnection port, RegDefinition reg, uint value) => port.DbgWrite(reg.Address, value);

  internal static void DbgWrite(PortConnection port, Reg reg) => port.DbgWrite(reg.Address, reg.Value);

  internal static void DbgWriteData(PortConnection port, uint reg, byte[] data) => port.CreateDbgApi().WriteRegsData(reg, data);

  internal static byte[] Hif1Run(PortConnection port, string command, byte size) => Hif1Run(port, HexString.ToBytes(command), size);

  internal static byte[] Hif1Run(PortConnection port, byte[] command, byte size) => port.CreateHif1Api().RunCommand(command, size);

  /// <summary>
  /// The order of checks matters: Dbg wins over HIF1. A port supporting neither falls through to
  /// the addressed overload with a fixed VCP address string, which throws unless the protocol
  /// supports VCP.
  /// </summary>
  internal static uint ReadReg(PortConnection port, uint reg)
  {
    if (port.Protocol.SupportsDbg())
      return port.CreateDbgApi().ReadReg(reg);

    if (port.Protocol.SupportsHif1())
      return port.CreateHif1Api().ReadReg(new ChipInfo { Address = Hif1NetworkAddress.Local }, reg);

    return port.ReadReg("000000000000 0000 FFFF", reg);
  }

  /// <summary>
  /// Only VCP ports are accepted. ReadRegs takes an array, so a one-element array is sent and the
  /// Value of element 0 is returned.
  /// </summary>
  internal static uint ReadReg(PortConnection port, string address, uint reg)
  {
    if (port.Protocol.SupportsVcp())
      return port.CreateHifApi().ReadRegs(port.ResolveTarget(address), new[] { reg })[0].Value;

    throw new Exception($"Port.ReadReg. Unsupported ProtocolType: {port.Protocol}");
  }

  /// <summary>
  /// Reads through the protocol-dispatching ReadReg(RegDefinition) path, then extracts the field if
  /// one is named, as the debug variant does.
  /// </summary>
  internal static uint ReadReg(PortConnection port, string reg, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    var regDef = database.GetReg(regUri);

    var value = port.ReadReg(regDef);
    if (!regUri.FieldExists)
      return value;

    var fieldDef = regDef.Fields[regUri.Field];
    return fieldDef.ExtractFieldValue(value);
  }

  internal static uint ReadReg(PortConnection port, string address, string reg, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    var regDef = database.GetReg(regUri);

    var value = port.ReadReg(address, regDef.Address);
    if (!regUri.FieldExists)
      return value;

    var fieldDef = regDef.Fields[regUri.Field];
    return fieldDef.ExtractFieldValue(value);
  }

  internal static uint ReadReg(PortConnection port, RegDefinition reg) => port.ReadReg(reg.Address);

  internal static uint ReadReg(PortConnection port, string address, RegDefinition reg) => port.ReadReg(address, reg.Address);

  internal static void ReadReg(PortConnection port, Reg reg) => reg.Value = port.ReadReg(reg.Address);

  internal static void ReadReg(PortConnection port, string address, Reg reg) => reg.Value = port.ReadReg(address, reg.Address);

  /// <summary>
  /// Uses the same protocol order and fallback address as the single-argument ReadReg, so reads and
  /// writes on a port reach the same target.
  /// </summary>
  internal static void WriteReg(PortConnection port, uint reg, uint value)
  {
    if (port.Protocol.SupportsDbg())
      port.CreateDbgApi().WriteReg(reg, value);
    else if (port.Protocol.SupportsHif1())
      port.CreateHif1Api().WriteReg(new ChipInfo() { Address = Hif1NetworkAddress.Local }, reg, value);
    else
      port.WriteReg("000000000000 0000 FFFF", reg, value);
  }

  internal static void WriteReg(PortConnection port, string address, uint reg, uint value)
  {
    if (port.Protocol.SupportsVcp())
      port.CreateHifApi().WriteRegs(port.ResolveTarget(address), new[] { new Reg(reg, value) });
    else
      throw new Exception($"Chip Write. Unsupported ProtocolType: {port.Protocol}");
  }

  /// <summary>
  /// The field check runs before the lookup, so "reg.field" throws even when the register exists in
  /// the database.
  /// </summary>
  internal static void WriteReg(PortConnection port, string reg, uint value, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    if (regUri.FieldExists)
      throw new ArgumentException("Can not use 'reg.field' notation for Write operation");

    var regDef = database.GetReg(regUri);
    port.WriteReg(regDef.Address, value);
  }

  internal static void WriteReg(PortConnection port, string address, string reg, uint value, IRegDatabase database)
  {
    var regUri = RegUri.Parse(reg);
    if (regUri.FieldExists)
      throw new ArgumentException("Can not use 'reg.field' notation for Write operation");

    var regDef = database.GetReg(regUri);
    port.WriteReg(address, regDef.Address, value);
  }

  internal static void WriteReg(PortConnection port, RegDefinition reg, uint value) => port.WriteReg(reg.Address, value);

  internal static void WriteReg(PortConnection port, string address, RegDefinition reg, uint value) => port.WriteReg(address, reg.Address, value);

  internal static void WriteReg(PortConnection port, Reg reg) => port.WriteReg(reg.Address, reg.Value);

  internal static void WriteReg(PortConnection port, string address, Reg reg) => port.WriteReg(address, (uint)reg.Address, reg.Value);

  /// <summary>
  /// Parses the address first, so a malformed string throws before any search. The method prefers a
  /// chip already known to the port whose VCP network address, or effective VCP address, equals the
  /// parsed one. If there is none, or the port is null, it builds a bare ChipInfo from the parsed
  /// address.
  /// </summary>
  private static IChip ResolveTarget(this PortConnection port, string address)
  {
    VcpAddress vcpAddress = Privito.Communication.Vcp.VcpAddress.Parse(address);

    if (port != null)
    {
      foreach (var chip in port.Chips)
        if (chip.Address is VcpNetworkAddress vcpNetworkAddress)
          if (vcpNetworkAddress.VcpAddress == vcpAddress || chip.GetEffectiveVcpAddress() == vcpAddress)
            return chip;
    }

    return new ChipInfo
    {
      Address = new VcpNetworkAddress(VcpAddress.Parse(address))
    };
  }
}
