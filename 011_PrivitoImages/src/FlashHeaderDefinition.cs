/*
 * Holds a chip family paired with a name, with no behaviour.
 */
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Images;

public class FlashHeaderDefinition
{
    public ChipFamily Family { get; set; }
    public string Name { get; set; }
}
