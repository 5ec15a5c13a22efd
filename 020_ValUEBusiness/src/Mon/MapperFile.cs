/*
 * Loads a mapper file in which each non-blank line not starting with '%' describes one parameter's
 * value-to-text mapping, and looks those mappings up by parameter name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;

namespace ValUE.Business.Mon
{
   public class MapperFile
   {
      #region c'tor

      private MapperFile()
      {
         Reflectors = new List<ParameterReflector>();
      }

      #endregion

      #region factory

      /// <summary>
      /// Lines are split on CRLF only. An empty result gives null rather than an empty mapper, and
      /// any failure, including a line that ParameterReflector rejects, surfaces as
      /// MonFileParsingError.
      /// </summary>
      public static MapperFile ParseFile(string filename)
      {
         try
         {
            var data = EncDec.ReadFile(filename).Split(new[]{"\r\n"},StringSplitOptions.RemoveEmptyEntries).Where(f=>f[0]!='%').ToList();
            if (data.Count == 0)
               return null;

            MapperFile mapper = new MapperFile();
            foreach (var s in data)
            {
               var refl = new ParameterReflector();
               refl.ParseDataString(s);
               mapper.Reflectors.Add(refl);
            }
            return mapper;
         }
         catch (Exception)
         {
            throw new MonFileParsingError();
         }
      }

      #endregion

      #region props

      public List<ParameterReflector> Reflectors { get; private set; }

      /// <summary>
      /// Returns the first reflector with that parameter name, or null if none matches.
      /// </summary>
      public ParameterReflector this[string name]
      {
         get
         {
            return Reflectors.FirstOrDefault(x => x.ParameterName == name);
         } 
         private set
         {
            return;
         }
      }

      #endregion
   }
}
