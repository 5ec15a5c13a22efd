/*
 * Parses a monitoring file into a MonFile. A header line beginning with "monitor" gives loop mode,
 * probe interval and duration, and each later line defines one bit field of a register.
 * Definitions repeating a name and address already seen are collected and reported together in
 * MonFileDefinitionsDuplicatesException; any other failure becomes MonFileParsingError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Privito.Common;

namespace ValUE.Business.Mon
{
   public class MonFileParser
    {
        private static readonly char[] fieldDataSeparator = new[] {' '};
        public static MonFile ParseFile(string filename)
        {
            try
            {
                // Every line before the first one starting with "monitor" is dropped, then lines
                // starting with '%' are skipped; RemoveEmptyEntries ensures f[0] exists.
                var data = EncDec.ReadFile(filename).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).SkipWhile(header => !header.StartsWith("monitor")).Where(f => f[0] != '%').ToList();
               
                if (data.Count == 0)
                    return null;

                // The header is split on single spaces without removing empty entries. "monitor on
                // 0.5 60" gives loop on, interval 0.5 and 60 seconds; extra spaces would shift the
                // fields.
                var monitor = data[0].Split(fieldDataSeparator);
                var loopExecution = (monitor[1] == "on");
                var probInterval = Convert.ToDouble(monitor[2], CultureInfo.InvariantCulture);
                var monDuration = Convert.ToUInt32(monitor[3]);
                data.RemoveAt(0);

                var paramList = new List<MonParameterDefinition>();
                var duplicatedList = new List<MonParameterDefinition>();
                var comparer = new MonDefinitionComparer();
                foreach (var s in data)
                {
                    var arr = s.Split(fieldDataSeparator, StringSplitOptions.RemoveEmptyEntries);
                    // Lines whose first token is W, in either case, are skipped.
                    if (arr[0].ToString().ToUpper() == "W")
                        continue;

                    // Fields are name, hex address, start bit, end bit and fraction, each with
                    // control characters removed; offset is fixed at 0 and math function at empty.
                    var name = new string(arr[0].Where(c => !char.IsControl(c)).ToArray());
                    uint address = Convert.ToUInt32(new string(arr[1].Where(c => !char.IsControl(c)).ToArray()), 16);
                    byte start = Convert.ToByte(new string(arr[2].Where(c => !char.IsControl(c)).ToArray()));
                    byte end = Convert.ToByte(new string(arr[3].Where(c => !char.IsControl(c)).ToArray()));
                    byte fraction = Convert.ToByte(new string(arr[4].Where(c => !char.IsControl(c)).ToArray()));
                    
                    MonParameterDefinition definition = new MonParameterDefinition(name, address, start, end, fraction, 0, string.Empty);

                    //validation: handle duplicates 
                    if (paramList.Contains(definition, comparer))
                    {
                        duplicatedList.Add(definition);
                        continue;
                    }

                    paramList.Add(definition);
                }

                // Thrown only after every line is read, so all duplicates are listed at once.
                if (duplicatedList.Any())
                {
                    throw new MonFileDefinitionsDuplicatesException(duplicatedList);
                }

                return new MonFile(filename, monDuration, probInterval, loopExecution, paramList);
            }
            catch (MonFileDefinitionsDuplicatesException mdde)
            {
                throw mdde;
            }
            catch (Exception)
            {
                throw new MonFileParsingError();
            }
        }
    }

    /// <summary>
    /// Treats definitions as equal when both name and address match; null never equals anything,
    /// not even another null.
    /// </summary>
    public class MonDefinitionComparer : IEqualityComparer<MonParameterDefinition>
    {
        public bool Equals(MonParameterDefinition x, MonParameterDefinition y)
        {
            if (x == null || y == null)
                return false;

            return x.Name == y.Name && x.Address == y.Address;
        }

        public int GetHashCode(MonParameterDefinition obj)
        {
            return (((17 * 23) + obj.Name.GetHashCode()) * 23) + obj.Address.GetHashCode();
        }
    }
}
