/*
 * Chooses whether binary EDID is saved as baseline only or Vs3k-extended.
 */
namespace Privito.Discovering;

public enum BinaryEdidSaveMode
{
    Baseline,
    Vs3kExtended
}
