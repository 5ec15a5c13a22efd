/*
 * Exception types for loading monitoring files; the duplicates exception carries the offending
 * definitions and builds its message from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Mon
{
    public class FileNotEncryptedException:Exception
    {
       
    }

    public class MonFileParsingError : Exception
    {
        
    }

    public class MonFileDefinitionsDuplicatesException : Exception
   {
      private List<MonParameterDefinition> _definitionsDuplicates { get; }
      public MonFileDefinitionsDuplicatesException(List<MonParameterDefinition> definitions)
      {
          _definitionsDuplicates = definitions;
      }

      /// <summary>
      /// Lists each duplicate as an eight-digit hex address and a name, e.g. "Duplicate
      /// definitions: [0x0000ABCD] Temp".
      /// </summary>
      public override string Message
      {
         get
         {
            var info = string.Join(", ",
               _definitionsDuplicates.Select(d => $"[0x{d.Address:X8}] {d.Name}"));
            return "Duplicate definitions: " + info;
         }
      }
   }
}
