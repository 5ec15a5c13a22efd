/*
 * Holds the name of a device tree node type; ToString returns that name, or an empty string when
 * it is null.
 */
namespace ValUE.Business
{
    public class DtNodeTypeInfo
    {
        public DtNodeTypeInfo(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
        }

        public override string ToString()
        {
            return Name ?? "";
        }
    }
}
