using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Leaves;

namespace Privito.Leaves
{
    /// <summary>
    /// Compares two leaf definition groups family by family, reporting removed and added families,
    /// field changes to each family's first definition, and changes to the definitions that follow
    /// it.
    /// </summary>
    public class LeafDatabaseUpdateDiffEnumerator
    {
        /// <summary>
        /// Get differences between definition groups.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <param name="changed"></param>
        /// <returns></returns>
        public IEnumerable<T> GetChanges<T>(LeafDefinitionGroup original, LeafDefinitionGroup changed) where T : DiffItemData, new()
        {
            // Group original leaf definition with family as a key
            var __originalLocations = original.Leaves.SelectMany(l => l.ByFamily).GroupBy(l => l.Location.Families.First()).ToDictionary(l => l.Key);
            // Group changed leaf definition with family as a key
            var __changedLocations = changed.Leaves.SelectMany(l => l.ByFamily).GroupBy(l => l.Location.Families.First()).ToDictionary(l => l.Key);

            List<T> retVal = new List<T>();

            // Handle removed chip families
            foreach (var family in __originalLocations.Keys.Except(__changedLocations.Keys))
            {
                retVal.Add(new T() { From = string.Empty, To = $"Location removed. Family: {family}" });
            }

            // Handle added chip families
            foreach (var family in __changedLocations.Keys.Except(__originalLocations.Keys))
            {
                retVal.Add(new T() { From = string.Empty, To = $"Location added. Family: {family}" });
            }

            // Handle changed leaf definition as a first leaf of  the family
            foreach (var family in __originalLocations.Keys.Intersect(__changedLocations.Keys))
            {
                var o = __originalLocations[family];
                var n = __changedLocations[family];

                var oBase = o.First();
                var nBase = n.First();

                // Overridden definitions, if any
                var oOvr = o.Skip(1).ToList();
                var nOvr = n.Skip(1).ToList();

                var diffsBase = oBase.GetLeafDefinitionChagnesByFields<T>(nBase);

                // Check if the FORs or the ARMs have changed
                if (diffsBase.Count() > 0)
                {
                    retVal.AddRange(diffsBase.OfType<T>());
                }

                // Overrides are compared by position only when both sides have the same number;
                // when the counts differ, one summary record is added and no per-field comparison
                // is made.
                if (oOvr.Count == nOvr.Count)
                {
                    if (oOvr.Count > 0)
                    {
                        // A header record with identical From and To marks where the override
                        // changes for this family begin, and is added even when no override field
                        // changed.
                        retVal.Add(new T() { From = XmlFile.GetXmlName(oBase.Location.Families.First()) + " Overrided Leaf changes:", To = XmlFile.GetXmlName(oBase.Location.Families.First()) + " Overrided Leaf changes:" });

                        // Handle changes 
                        for (int i = 0; i < oOvr.Count; i++)
                        {
                            // Pass second item in array of leaf definitions. it contains Overriden definitions
                            var diffsOvr = oOvr[i].GetLeafDefinitionChagnesByFields<T>(nOvr[i]);

                            // Check if the FORs or the ARMs have changed
                            if (diffsOvr.Count() > 0)
                            {
                                retVal.AddRange(diffsOvr.OfType<T>());
                            }
                        }
                    }
                }
                else if (oOvr.Count > nOvr.Count)
                {
                    retVal.Add(new T() { From = string.Empty, To = "Override has been removed" });
                }
                else
                {
                    retVal.Add(new T() { From = string.Empty, To = "Override has been added" });
                }
            }
            return retVal;
        }


        /// <summary>
        /// Get differences between definition groups.
        /// </summary>
        /// <param name="original"></param>
        /// <param name="changed"></param>
        /// <returns></returns>
        public IEnumerable<string> GetChanges(LeafDefinitionGroup original, LeafDefinitionGroup changed)
        {
            // Group original leaf definition with family as a key
            var __originalLocations = original.Leaves.SelectMany(l => l.ByFamily).GroupBy(l => l.Location.Families.First()).ToDictionary(l => l.Key);
            // Group changed leaf definition with family as a key
            var __changedLocations = changed.Leaves.SelectMany(l => l.ByFamily).GroupBy(l => l.Location.Families.First()).ToDictionary(l => l.Key);

            List<string> retVal = new List<string>();

            // Handle removed chip families
            foreach (var family in __originalLocations.Keys.Except(__changedLocations.Keys))
            {
                retVal.Add($"Location removed. Family: {family}");
            }

            // Handle added chip families
            foreach (var family in __changedLocations.Keys.Except(__originalLocations.Keys))
            {
                retVal.Add($"Location added. Family: {family}");
            }

            // Handle changed leaf definition as a first leaf of  the family
            foreach (var family in __originalLocations.Keys.Intersect(__changedLocations.Keys))
            {
                var o = __originalLocations[family];
                var n = __changedLocations[family];

                var oBase = o.First();
                var nBase = n.First();

                // Overridden definitions, if any
                var oOvr = o.Skip(1).ToList();
                var nOvr = n.Skip(1).ToList();

                var diffsBase = oBase.GetLeafDefinitionChagnesByFields(nBase);

                // Check if the FORs or the ARMs have changed
                if (diffsBase.Count() > 0)
                {
                    retVal.Add(string.Join(Environment.NewLine, diffsBase));
                }

                if (oOvr.Count == nOvr.Count)
                {
                    // Unlike the structured form, no header is emitted when no override field
                    // changed.
                    if (oOvr.Count > 0)
                    {
                        // Handle changes 
                        for (int i = 0; i < oOvr.Count; i++)
                        {
                            // Pass second item in array of leaf definitions. it contains Overriden definitions
                            var diffsOvr = oOvr[i].GetLeafDefinitionChagnesByFields(nOvr[i]);

                            // Check if the FORs or the ARMs have changed
                            if (diffsOvr.Count() > 0)
                            {
                                // The header names the first family of the base definition, which
                                // matches the dictionary key for this family.
                                retVal.Add(XmlFile.GetXmlName(oBase.Location.Families.First()) + " Overrided Leaf changes:" + Environment.NewLine + string.Join(Environment.NewLine, diffsOvr));
                            }
                        }
                    }
                }
                else if (oOvr.Count > nOvr.Count)
                {
                    retVal.Add("Override has been removed");
                }
                else
                {
                    retVal.Add("Override has been added");
                }
            }
            return retVal;
        }
    }
}
