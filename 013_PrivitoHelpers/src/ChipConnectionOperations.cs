/*
 * Reads and writes chip registers and register fields, building a new RegApi over the chip's port
 * connection for each call. Register names are parsed as RegUri and resolved through an
 * IRegDatabase to a definition and an address. Field calls read the whole register, then extract
 * the field or merge it in and write the register back. Overloads that take names or definitions
 * invoke the chip's OnRead and OnWrite callbacks. Overloads that take raw addresses, Reg objects
 * or several registers call RegApi directly and invoke no callback.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Privito.Discovering;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Helpers {
  internal static class ChipConnectionOperations {
    #region Reading in Chips
    internal static uint ReadField(ChipConnection chip, string field, IRegDatabase database) {
      return ReadField(chip, field, database, false);
    }

    /// <summary>
    /// ParseField expects "reg.field" form; ignoreCase applies both to the register lookup and to
    /// the field lookup.
    /// </summary>
    internal static uint ReadField(ChipConnection chip, string field, IRegDatabase database, bool ignoreCase) {
      RegUri uri = RegUri.ParseField(field);
      RegDefinition reg = database.GetReg(uri, ignoreCase);
      RegFieldDefinition fieldDef = reg.Fields.GetField(uri.Field, ignoreCase);
      // The whole register is read; the callback then receives the extracted field value, not the
      // raw register value.
      uint value = new RegApi(chip.PortConnection).ReadReg(chip, (uint)reg.Address);
      uint result = fieldDef.ExtractFieldValue(value);

      if(chip.OnReadField != null) chip.OnReadField(fieldDef, result);
      return result;
    }

    internal static int ReadFieldS(ChipConnection chip, string field, IRegDatabase database) {
      return ReadFieldS(chip, field, database, false);
    }

    internal static int ReadFieldS(ChipConnection chip, string field, IRegDatabase database, bool ignoreCase) {
      RegUri uri = RegUri.ParseField(field);
      RegDefinition reg = database.GetReg(uri, ignoreCase);
      RegFieldDefinition fieldDef = reg.Fields.GetField(uri.Field, ignoreCase);
      uint value = new RegApi(chip.PortConnection).ReadReg(chip, (uint)reg.Address);
      // Signed variant of ReadField: the same lookup and read, but extracted with
      // ExtractFieldValueS and reported through OnReadFieldS.
      int result = fieldDef.ExtractFieldValueS(value);

      if(chip.OnReadFieldS != null) chip.OnReadFieldS(fieldDef, result);
      return result;
    }

    internal static uint ReadReg(ChipConnection chip, uint reg) {
      return new RegApi(chip.PortConnection).ReadReg(chip, reg);
    }

    internal static void ReadModifyWriteReg(ChipConnection chip, uint reg, uint value, uint mask) {
      uint oldValue = ReadReg(chip, reg);
      // uint.MaxValue ^ mask equals ~mask. Example: old 0x12345678, mask 0x0000FF00, value
      // 0x0000AB00 gives 0x12340078 | 0x0000AB00 = 0x1234AB78. The value is ORed in without
      // masking, so bits of value outside mask also get set.
      uint newValue = (oldValue & (uint.MaxValue ^ mask)) | value;
      WriteReg(chip, reg, newValue);
    }

    internal static uint ReadReg(ChipConnection chip, string reg, IRegDatabase database) {
      RegUri uri = RegUri.Parse(reg);
      // Field notation is rejected here; reading a single field goes through ReadField.
      if(uri.FieldExists) throw new ArgumentException("Reading register using 'reg.field' notation is not allowed.");

      RegDefinition def = database.GetReg(uri);
      return ReadReg(chip, def);
    }

    internal static TResult ReadReg<TResult>(ChipConnection chip, string reg, IRegDatabase database) {
      RegUri uri = RegUri.Parse(reg);
      if(uri.FieldExists) throw new ArgumentException("Reading register using 'reg.field' notation is not allowed.");

      RegDefinition def = database.GetReg(uri);
      uint value = ReadReg(chip, def);
      // Reg results wrap the definition and the value. Other types go through Convert.ChangeType,
      // so int works, but a read of 0x80000000 throws OverflowException.
      if(typeof(TResult) == typeof(Reg)) {
        return (TResult)(object)(new Reg(def) { Value = value });
      }
      return (TResult)Convert.ChangeType(value, typeof(TResult));
    }

    internal static uint ReadReg(ChipConnection chip, RegDefinition reg) {
      uint value = new RegApi(chip.PortConnection).ReadReg(chip, (uint)reg.Address);

      if(chip.OnReadReg != null) chip.OnReadReg(reg, value);
      return value;
    }

    /// <summary>
    /// Fills the given Reg in place and fires no callback.
    /// </summary>
    internal static void ReadReg(ChipConnection chip, Reg reg) {
      RegApi api = new RegApi(chip.PortConnection);
      reg.Value = api.ReadReg(chip, (uint)reg.Address);
    }

    internal static uint ReadReg(ChipConnection chip, uint address, byte addressSize, byte valueSize) {
      return new RegApi(chip.PortConnection).ReadReg(chip, address, addressSize, valueSize);
    }

    internal static uint[] ReadRegs(ChipConnection chip, uint[] regs) {
      Reg[] values = new RegApi(chip.PortConnection).ReadRegs(chip, regs);
      return values.Select(x => x.Value).ToArray();
    }

    internal static TResult[] ReadRegs<TResult>(ChipConnection chip, string[] regs, IRegDatabase database) {
      // ToArray resolves every name before any bus read, so one bad name throws before the chip is
      // touched.
      RegDefinition[] defs = regs.Select(x => {
        RegUri uri = RegUri.Parse(x);
        if(uri.FieldExists) throw new ArgumentException("Reading register using 'reg.field' notation is not allowed.");
        return database.GetReg(uri);
      }).ToArray();

      RegApi api = new RegApi(chip.PortConnection);
      uint[] values = api.ReadRegs(chip, defs.Select(x => (uint)x.Address).ToArray()).Select(x => x.Value).ToArray();

      if(typeof(TResult) == typeof(Reg)) {
        // The index i pairs each value with defs[i], so the code relies on one returned value per
        // requested address, in request order.
        return values.Select((v, i) => (TResult)(object)(new Reg(defs[i]) { Value = values[i] })).ToArray();
      } else {
        return values.Select(v => (TResult)Convert.ChangeType(v, typeof(TResult))).ToArray();
      }
    }

    internal static byte[] ReadRegsData(ChipConnection chip, uint reg, uint length) {
      return new RegApi(chip.PortConnection).ReadRegsData(chip, reg, length);
    }

    internal static bool CompareReg(ChipConnection chip, uint reg, uint value, uint mask) {
      uint r = ReadReg(chip, reg);
      // Only masked bits are compared, so a value with bits outside mask (mask 0x1, value 0x3) can
      // never match.
      return (r & mask) == value;
    }

    internal static void WaitRegMicroseconds(ChipConnection chip, uint reg, uint value, uint mask, uint period, bool throwOnFailure) {
      Stopwatch stopwatch = Stopwatch.StartNew();
      while(true) {
        uint r = ReadReg(chip, reg);
        if((r & mask) == value) return;
        // The period is in microseconds, but elapsed time has millisecond resolution. With period
        // 500 the wait gives up once 1 ms has passed (1000 > 500). With period 0 it still polls
        // until 1 ms has passed. At least one read always happens.
        if(stopwatch.ElapsedMilliseconds * 1000 > period) {
          if(throwOnFailure) {
            throw new Exception(string.Format("Conditional wait failed. Register 0x{0:X8}. Expected value 0x{1:X8}. Mask 0x{2:X8}. Last value 0x{3:X8}.", reg, value, mask, r));
          } else {
            return;
          }
        }

        // Each poll waits at least 1 ms, and often longer because of the OS timer granularity.
        Thread.Sleep(1);
      }
    }
    #endregion

    #region Writing in Chips
    internal static void WriteField(ChipConnection chip, string field, uint value, IRegDatabase database) {
      WriteField(chip, field, value, database, false);
    }

    internal static void WriteField(ChipConnection chip, string field, uint value, IRegDatabase database, bool ignoreCase) {
      RegUri uri = RegUri.ParseField(field);
      RegDefinition reg = database.GetReg(uri, ignoreCase);
      RegFieldDefinition fieldDef = reg.Fields.GetField(uri.Field, ignoreCase);

      // The callback fires before the bus access, with the requested field value, so it runs even
      // if the read or the write then fails.
      if(chip.OnWriteField != null) chip.OnWriteField(fieldDef, value);

      RegApi api = new RegApi(chip.PortConnection);
      uint regValue = api.ReadReg(chip, (uint)reg.Address);
      // The field is merged into the value just read and the result is written back, so this takes
      // one read and one write on the bus.
      regValue = fieldDef.ApplyFieldValue(regValue, value);
      api.WriteReg(chip, (uint)reg.Address, regValue);
    }

    internal static void WriteFieldS(ChipConnection chip, string field, int value, IRegDatabase database) {
      WriteFieldS(chip, field, value, database, false);
    }

    internal static void WriteFieldS(ChipConnection chip, string field, int value, IRegDatabase database, bool ignoreCase) {
      RegUri uri = RegUri.ParseField(field);
      RegDefinition reg = database.GetReg(uri, ignoreCase);
      RegFieldDefinition fieldDef = reg.Fields.GetField(uri.Field, ignoreCase);

      // Signed counterpart of WriteField: the callback fires first, then the same read, apply and
      // write.
      if(chip.OnWriteFieldS != null) chip.OnWriteFieldS(fieldDef, value);

      RegApi api = new RegApi(chip.PortConnection);
      uint regValue = api.ReadReg(chip, (uint)reg.Address);
      regValue = fieldDef.ApplyFieldValueS(regValue, value);
      api.WriteReg(chip, (uint)reg.Address, regValue);
    }

    internal static void WriteReg(ChipConnection chip, uint reg, uint value) {
      new RegApi(chip.PortConnection).WriteReg(chip, reg, value);
    }

    internal static void WriteReg(ChipConnection chip, string reg, uint value, IRegDatabase database) {
      RegUri uri = RegUri.Parse(reg);
      if(uri.FieldExists) throw new ArgumentException("Writing register using 'reg.field' notation is not allowed.");

      RegDefinition def = database.GetReg(uri);
      // Fires before the write, as in WriteField.
      if(chip.OnWriteReg != null) chip.OnWriteReg(def, value);

      new RegApi(chip.PortConnection).WriteReg(chip, (uint)def.Address, value);
    }

    internal static void WriteReg(ChipConnection chip, RegDefinition reg, uint value) {
      if(chip.OnWriteReg != null) chip.OnWriteReg(reg, value);

      new RegApi(chip.PortConnection).WriteReg(chip, (uint)reg.Address, value);
    }

    internal static void WriteReg(ChipConnection chip, Reg reg) {
      // The address and value come from the Reg object; no callback fires.
      new RegApi(chip.PortConnection).WriteReg(chip, (uint)reg.Address, reg.Value);
    }

    internal static void WriteReg(ChipConnection chip, uint address, byte addressSize, uint value, byte valueSize) {
      new RegApi(chip.PortConnection).WriteReg(chip, address, addressSize, value, valueSize);
    }

    internal static void WriteRegs(ChipConnection chip, uint[] addresses, uint[] values) {
      // Zip pairs by position, so extra entries in the longer array are ignored.
      new RegApi(chip.PortConnection).WriteRegs(chip, addresses.Zip(values, (r, v) => new Reg(r, v)).ToArray());
    }

    internal static void WriteRegs(ChipConnection chip, Reg[] regs) {
      new RegApi(chip.PortConnection).WriteRegs(chip, regs);
    }

    internal static void WriteRegs(ChipConnection chip, uint[] addresses, byte addressSize, uint[] values, byte valueSize) {
      new RegApi(chip.PortConnection).WriteRegs(chip, addresses, addressSize, values, valueSize);
    }

    internal static void WriteRegsData(ChipConnection chip, uint reg, byte[] data) {
      new RegApi(chip.PortConnection).WriteRegsData(chip, reg, data);
    }
    #endregion
  }
}
