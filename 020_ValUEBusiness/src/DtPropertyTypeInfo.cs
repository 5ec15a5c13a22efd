/*
 * Pairs a device tree property name with its schema type name; ToString shows only the name, or an
 * empty string when it is null.
 */
using System;

namespace ValUE.Business
{
    public class DtPropertyTypeInfo
    {
        public DtPropertyTypeInfo(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name
        {
            get;
        }

        public string Type
        {
            get;
        }

        public override string ToString()
        {
            return Name ?? "";
        }
    }
}
