/*
 * Describes bit fields packed into a 32-bit unsigned value. Fields are appended through the
 * collection, and each field's position is the total length of the fields added before it. A
 * field's Offset is worked out again on every access by scanning its owner bitmap's list.
 * ExtractValue and ApplyValue combine that offset with the field's Length to read or replace just
 * that field's bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common.Bytes
{
  public class BitmapDefinition
  {
    public BitmapFieldDefinitionCollection Fields { get; }

    public BitmapDefinition()
    {
      Fields = new BitmapFieldDefinitionCollection(this);
    }

    /// <summary>
    /// Walks the fields in insertion order, adding up lengths until the same instance is found
    /// (reference comparison). For example, with fields of 3, 5 and 4 bits, the third field sits at
    /// offset 8. Throws if the field belongs to another bitmap.
    /// </summary>
    public byte GetOffset(BitmapFieldDefinition field)
    {
      byte offset = 0;
      foreach(var i in Fields)
      {
        if (i == field) return offset;
        offset += i.Length;
      }
      throw new ArgumentException("Field not found");
    }
  }

  public class BitmapFieldDefinition
  {
    public BitmapDefinition Bitmap { get; }

    public string Name { get; }

    public byte Offset
    {
      get { return Bitmap.GetOffset(this); }
    }

    public byte Length { get; }

    public EnumDefinition Enums { get; }
    
    public BitmapFieldDefinition(BitmapDefinition bitmap, string name, byte length, EnumDefinition enums)
    {
      Bitmap = bitmap;

      if (String.IsNullOrWhiteSpace(name))
        throw new ArgumentException("Argument name can not be null or empty", "name");
      Name = name;

      // Length must be between 1 and 31, so the shift 1 << Length below stays within a positive
      // int.
      if (length <= 0 || length >= 32)
        throw new ArgumentException();
      Length = length;

      // A null or empty enum definition is stored as null, so callers only need to test Enums for
      // null.
      Enums = (enums?.IsEmpty ?? true) ? null : enums;
    }

    public uint ExtractValue(uint bitmap)
    {
      // Example: Length 4 and Offset 8 give the mask 0xF00. A bitmap of 0x1234 then yields 0x200
      // >> 8 = 2.
      uint mask = (uint)((1 << Length) - 1) << Offset;
      return (bitmap & mask) >> Offset;
    }

    public uint ApplyValue(uint bitmap, uint value)
    {
      uint valueMask = (uint)((1 << Length) - 1);
      uint mask = valueMask << Offset;
      // The value is cut to Length bits, so any higher bits are dropped. Only the field's own bits
      // are cleared before OR-ing in the new value. Example: Length 4, Offset 8, bitmap 0x1234,
      // value 0x1F gives 0x1F34.
      uint set = ((value & valueMask) << Offset);
      return (bitmap & (uint.MaxValue ^ mask)) | set;
    }
  }

  public class BitmapFieldDefinitionCollection : IEnumerable<BitmapFieldDefinition>
  {
    public BitmapDefinition Bitmap { get; }

    private List<BitmapFieldDefinition> _fields = new List<BitmapFieldDefinition>();

    public BitmapFieldDefinitionCollection(BitmapDefinition bitmap)
    {
      Bitmap = bitmap;
    }

    public BitmapFieldDefinition this[int index]
    {
      get { return _fields[index]; }
    }

    public BitmapFieldDefinition this[string name]
    {
      // Returns null for an unknown name. Add does not reject repeated names, and if two fields
      // share a name, SingleOrDefault throws.
      get { return _fields.SingleOrDefault(x => x.Name == name); }
    }

    public BitmapFieldDefinition Add(string name, byte sizeInBits)
    {
      return Add(name, sizeInBits, null);
    }

    /// <summary>
    /// Appends at the end, and that order fixes every field's offset; there is no way to insert or
    /// remove fields.
    /// </summary>
    public BitmapFieldDefinition Add(string name, byte length, EnumDefinition enums)
    {
      var result = new BitmapFieldDefinition(Bitmap, name, length, enums);
      _fields.Add(result);
      return result;
    }

    IEnumerator<BitmapFieldDefinition> IEnumerable<BitmapFieldDefinition>.GetEnumerator()
    {
      return _fields.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _fields.GetEnumerator();
    }
  }
}
