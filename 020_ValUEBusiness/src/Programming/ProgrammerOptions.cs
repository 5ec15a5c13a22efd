/*
 * Bit flags for programmer steps that combine with bitwise OR; for example, Erase | Burn | Verify
 * equals 7.
 */
using System;

namespace ValUE.Business.Programming {
   [Flags]
   public enum ProgrammerOptions {
      None = 0,
      Erase = 1,
      Burn = 2,
      Verify = 4,
      Load = 8,
      Reset = 16
   }
}
