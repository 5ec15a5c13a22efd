using System;

namespace Privito.Images
{
  public class UptHeaderVersion
  {
    /// <summary>
    /// Counts enum members, 3, used to mask bits above the known flags.
    /// </summary>
    static readonly int FLAGS_COUNT = Enum.GetValues(typeof(Flags)).Length;
    
    [Flags]
    enum Flags : ushort
    {
      Default = 1 << 0, // 1

      ChipSubcode = 1 << 1, // 2

      Endianness = 1 << 2,
    }

    Flags _value = Flags.Default;

    public bool DefaultFlag
    {
      get { return _value.HasFlag(Flags.Default); }
      set { _value = SetFlag(_value, Flags.Default, value); }
    }

    public bool ChipSubcodeFlag
    {
      get { return _value.HasFlag(Flags.ChipSubcode); }
      set { _value = SetFlag(_value, Flags.ChipSubcode, value); }
    }

    public bool EndiannessFlag
    {
      get { return _value.HasFlag(Flags.Endianness); }
      set { _value = SetFlag(_value, Flags.Endianness, value); }
    }

    public ushort Value => (ushort)_value;
    
    public void Deserialize(ushort value)
    {
      _value = CleanUp((Flags)value);
    }

    static Flags SetFlag(Flags flags, Flags flag, bool value)
    {
      if (value)
        flags |= flag;
      else
        flags &= ~flag;

      return CleanUp(flags);
    }

    static Flags CleanUp(Flags flags)
    {
      // 65535 >> 3 << 3 = 0xFFF8, so only the low three bits survive.
      int MASKZERO = 65535 >> FLAGS_COUNT << FLAGS_COUNT;

      flags &= ~(Flags)MASKZERO;

      // Any flag beyond Default clears the Default bit; e.g. 0x3 becomes 0x2.
      if (flags > Flags.Default)
        flags = (Flags)((ushort)flags >> 1 << 1);
      else if (flags <= 0)
        return Flags.Default;

      return flags;
    }
  }
}
