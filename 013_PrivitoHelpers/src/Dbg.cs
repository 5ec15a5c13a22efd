/*
 * Static register access through DbgApi on a named port, creating a DbgApi for each call. String
 * names resolve through a register database. Read accepts "reg.field" and returns only that field,
 * while Write accepts only whole registers.
 */
using System;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Regs;

namespace Privito.Helpers {
  public static class Dbg {
    #region Reading
    public static uint Read(string port, uint reg) {
      return DbgApi.Create(port).ReadReg(reg);
    }
    public static uint Read(string port, string reg, IRegDatabase database) {
      RegUri uri = RegUri.Parse(reg);
      RegDefinition def = database.GetReg(uri);

      uint regValue = Read(port, (uint)def.Address);
      // The whole register is read either way; field notation only adds extraction through the
      // database's field definition.
      if(!uri.FieldExists) return regValue;
      else return def.Fields[uri.Field].ExtractFieldValue(regValue);
    }

    public static byte[] ReadData(string port, uint reg, uint length) {
      return DbgApi.Create(port).ReadRegsData(reg, length);
    }
    #endregion

    #region Writing
    public static void Write(string port, uint reg, uint value) {
      DbgApi.Create(port).WriteReg(reg, value);
    }
    public static void Write(string port, string reg, uint value, IRegDatabase database) {
      RegUri uri = RegUri.Parse(reg);
      // Field notation is rejected, so only whole-register values are written.
      if(uri.FieldExists) throw new ArgumentException("Writing register using 'reg.field' notation is not allowed");

      RegDefinition def = database.GetReg(uri);
      Write(port, (uint)def.Address, value);
    }

    public static void WriteData(string port, uint reg, string data) {
      // The data is a hex string, converted with HexString.ToBytes before it is written.
      WriteData(port, reg, HexString.ToBytes(data));
    }

    public static void WriteData(string port, uint reg, byte[] data) {
      DbgApi.Create(port).WriteRegsData(reg, data);
    }
    #endregion
  }
}
