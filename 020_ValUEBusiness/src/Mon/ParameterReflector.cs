/*
 * Maps a parameter's raw value to display text, parsed from one comma-separated line such as
 * name,'alias',mask:0xF0,0x10:Low,any:Other. After the optional quoted alias, each entry sets the
 * mask, a hex value and its text, or the text for unmatched values.
 */
using System;
using System.Collections.Generic;
using Privito.Common;

namespace ValUE.Business.Mon
{
   public class ParameterReflector
   {
      /// <summary>
      /// Keys are stored as written, without the mask, while lookups mask the incoming value, so a
      /// key with bits outside the mask never matches.
      /// </summary>
      Dictionary<uint, string> _values = new Dictionary<uint, string>();

      #region props
      public string ParameterName { get; private set; }
      public string ParameterAlias { get; private set; }
      public uint? Mask { get; private set; }
      public string DefaultValue { get; private set; }
      #endregion

      #region methods

      /// <summary>
      /// The value is looked up with Mask applied. With no match it falls back to the "any" text, or
      /// else to an empty string.
      /// </summary>
      public string GetStringValue(uint value)
      {
         // For example, Mask 0xF0 and value 0x37 look up 0x30.
         uint maskedValue = value & (Mask ?? uint.MaxValue);
         if (!_values.ContainsKey(maskedValue))
         {
            if (DefaultValue != null)
               return DefaultValue;
            return string.Empty;
         }
         return _values[maskedValue];
      }

      #endregion

      static char[] Separator = new[] { ',' };
      static char[] FieldSeparator = new[] { ':' };
      static char[] Quotes = new[] {'\'', '"'};
      public void ParseDataString(string value)
      {
         var arr = value.Split(Separator);

         // A name plus at least two more fields is required.
         if (arr.Length < 3)
            throw new ParameterReflectionParsingError(value);

         

         var index = 0;

         ParameterName = arr[index++];

         var temp = arr[index].Trim();
         // The alias is taken only when the second field is quoted at both ends, e.g. 'Link up'
         // becomes Link up. Otherwise the entry loop parses the field, and text that is not an
         // entry throws.
         if (temp.StartsWith("\"") || temp.StartsWith("'"))
         {
            if (temp.EndsWith("\"") || temp.EndsWith("'"))
            {
               temp = temp.Remove(0, 1).Trim();
               ParameterAlias = temp.Remove(temp.Length - 1);
               index++;
            }
            else
            {
               ParameterAlias = string.Empty;
            }
         }
         else
         {
            ParameterAlias = string.Empty;
         }


         while (index < arr.Length)
         {
            // Only the text between the first and second colon is kept. A repeated hex key throws
            // from Dictionary.Add.
            var fields = arr[index].Trim().Split(FieldSeparator);
            if (fields[0].ToLower() == "mask")
            {
               Mask = Convert.ToUInt32((fields[1]).TrimStart("0x"), 16);
            }
            else if (fields[0].ToLower().StartsWith("0x"))
            {
               _values.Add(Convert.ToUInt32((fields[0]).TrimStart("0x"), 16), fields[1]);
            }
            else if (fields[0].ToLower() == "any")
            {
               DefaultValue = fields[1];
            }
            else
               throw new ParameterReflectionParsingError(value);
            index++;
         }

         // Without a mask entry, every bit takes part in the lookup.
         if (!Mask.HasValue)
            Mask = uint.MaxValue;
      }
   }

   public class ParameterReflectionParsingError:Exception
   {
      public ParameterReflectionParsingError(string message):base(message)
      {
         
      }
   }
}
