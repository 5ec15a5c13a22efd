/*
 * Translates between LeafProperty values and the element names used in the leaves XML. GetXmlName
 * produces the name to write, and FromXml turns an element's local name back into the value. The
 * two switches mirror each other case by case, so a property added to one needs the matching case
 * in the other to round-trip. Most names come from nameof, so renaming such a member also changes
 * its XML name. The remaining names are fixed strings that differ from the member spelling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;

namespace Privito.Leaves
{
    public static class LeafProperiesExtension
    {
        public static string GetXmlName(this LeafProperty prop)
        {
            switch(prop)
            {
                case LeafProperty.Leaf:
                    return nameof(LeafProperty.Leaf);
                // Name is written as "LeafName" rather than "Name"; FromXml maps that string back.
                case LeafProperty.Name:
                    return "LeafName";
                case LeafProperty.Category:
                    return nameof(LeafProperty.Category);
                case LeafProperty.Branch:
                    return nameof(LeafProperty.Branch);
                case LeafProperty.Address:
                    return nameof(LeafProperty.Address);
                case LeafProperty.Type:
                    return nameof(LeafProperty.Type);
                case LeafProperty.Size:
                    return nameof(LeafProperty.Size);
                case LeafProperty.AllowMultiple:
                    return nameof(LeafProperty.AllowMultiple);
                case LeafProperty.DefValue:
                    return nameof(LeafProperty.DefValue);
                case LeafProperty.Value:
                    return nameof(LeafProperty.Value);
                case LeafProperty.Min:
                    return nameof(LeafProperty.Min);
                case LeafProperty.Max:
                    return nameof(LeafProperty.Max);
                case LeafProperty.Val:
                    return nameof(LeafProperty.Val);
                // The member is FoceFullSize, but the element name written is "ForceFullSize".
                case LeafProperty.FoceFullSize:
                    return "ForceFullSize";
                case LeafProperty.Index:
                    return nameof(LeafProperty.Index);
                // Bu, Rx and Fw are written fully upper-case, while Tx keeps its member spelling
                // "Tx".
                case LeafProperty.Bu:
                    return "BU";
                case LeafProperty.LocalPermission:
                    return nameof(LeafProperty.LocalPermission);
                case LeafProperty.RemotePermission:
                    return nameof(LeafProperty.RemotePermission);
                case LeafProperty.Role:
                    return nameof(LeafProperty.Role);
                case LeafProperty.Chip:
                    return nameof(LeafProperty.Chip);
                // The four Vs members use fixed upper-case strings instead of nameof.
                case LeafProperty.Vs2310:
                    return "VS2310";
                case LeafProperty.Vs2000:
                    return "VS2000";
                case LeafProperty.Vs2110:
                    return "VS2110";
                case LeafProperty.Vs2010:
                    return "VS2010";
                case LeafProperty.Side:
                    return nameof(LeafProperty.Side);
                case LeafProperty.Rx:
                    return "RX";
                case LeafProperty.Tx:
                    return nameof(LeafProperty.Tx);
                case LeafProperty.Fw:
                    return "FW";
                case LeafProperty.MinVer:
                    return nameof(LeafProperty.MinVer);
                case LeafProperty.MaxVer:
                    return nameof(LeafProperty.MaxVer);
                case LeafProperty.Info:
                    return nameof(LeafProperty.Info);
                case LeafProperty.Overrides:
                    return nameof(LeafProperty.Overrides);
                case LeafProperty.Override:
                    return nameof(LeafProperty.Override);
                case LeafProperty.Parameter:
                    return nameof(LeafProperty.Parameter);
                case LeafProperty.Default:
                    return nameof(LeafProperty.Default);
                case LeafProperty.GetWithParam:
                    return nameof(LeafProperty.GetWithParam);
                // Any value not listed, including LeafProperty.Any, gives an empty string instead
                // of throwing.
                default: 
                    return string.Empty;
            }
        }

        /// <summary>
        /// The attribute only silences a code-analysis naming rule and has no run-time effect.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        public static LeafProperty FromXml(this XElement element)
        {
            // Matching uses the local name, so a namespace on the element is ignored. String
            // switch cases compare ordinally, so case matters: "Rx" or "bu" falls through to the
            // default.
            switch (element.Name.LocalName)
            {
                case nameof(LeafProperty.Leaf):
                    return LeafProperty.Leaf;
                // Reverses the "LeafName" mapping. An element literally named "Name" is not
                // recognised and yields Any.
                case "LeafName":
                    return LeafProperty.Name;
                case nameof(LeafProperty.Category):
                    return LeafProperty.Category;
                case nameof(LeafProperty.Branch):
                    return LeafProperty.Branch;
                case nameof(LeafProperty.Address):
                    return LeafProperty.Address;
                case nameof(LeafProperty.Type):
                    return LeafProperty.Type;
                case nameof(LeafProperty.Size):
                    return LeafProperty.Size;
                case nameof(LeafProperty.AllowMultiple):
                    return LeafProperty.AllowMultiple;
                case nameof(LeafProperty.DefValue):
                    return LeafProperty.DefValue;
                case nameof(LeafProperty.Value):
                    return LeafProperty.Value;
                case nameof(LeafProperty.Min):
                    return LeafProperty.Min;
                case nameof(LeafProperty.Max):
                    return LeafProperty.Max;
                case nameof(LeafProperty.Val):
                    return LeafProperty.Val;
                // "ForceFullSize" reads back as the FoceFullSize member.
                case "ForceFullSize":
                    return LeafProperty.FoceFullSize;
                case nameof(LeafProperty.Index):
                    return LeafProperty.Index;
                case "BU":
                    return LeafProperty.Bu;
                case nameof(LeafProperty.LocalPermission):
                    return LeafProperty.LocalPermission;
                case nameof(LeafProperty.RemotePermission):
                    return LeafProperty.RemotePermission;
                case nameof(LeafProperty.Role):
                    return LeafProperty.Role;
                case nameof(LeafProperty.Chip):
                    return LeafProperty.Chip;
                case "VS2310":
                    return LeafProperty.Vs2310;
                case "VS2000":
                    return LeafProperty.Vs2000;
                case "VS2110":
                    return LeafProperty.Vs2110;
                case "VS2010":
                    return LeafProperty.Vs2010;
                case nameof(LeafProperty.Side):
                    return LeafProperty.Side;
                // Only "RX" matches here, while Tx is matched as "Tx", mirroring GetXmlName.
                case "RX":
                    return LeafProperty.Rx;
                case nameof(LeafProperty.Tx):
                    return LeafProperty.Tx;
                case "FW":
                    return LeafProperty.Fw;
                // MinVer and MaxVer are written by GetXmlName and read back here.
                case nameof(LeafProperty.MinVer):
                    return LeafProperty.MinVer;
                case nameof(LeafProperty.MaxVer):
                    return LeafProperty.MaxVer;
                case nameof(LeafProperty.Info):
                    return LeafProperty.Info;
                case nameof(LeafProperty.Overrides):
                    return LeafProperty.Overrides;
                case nameof(LeafProperty.Override):
                    return LeafProperty.Override;
                case nameof(LeafProperty.Parameter):
                    return LeafProperty.Parameter;
                case nameof(LeafProperty.Default):
                    return LeafProperty.Default;
                case nameof(LeafProperty.GetWithParam):
                    return LeafProperty.GetWithParam;
                // Unknown names yield LeafProperty.Any instead of throwing, so an unrecognised
                // element shows up only as that value.
                default:
                    return LeafProperty.Any;
            }
        }
    }
}
