/*
 * Holds a fixed list of family pairs that count as compatible even though their families differ.
 * The lookup ignores pair order. Pairing is not transitive, so the two isolated families are not
 * matched with each other.
 */
using System.Collections.Generic;
using Privito.Abstractions;

namespace Privito.Images
{
  public static class ImageCompatibility
  {
    private static List<(ChipFamily Family1, ChipFamily Family2)> _mappings = new List<(ChipFamily, ChipFamily)>
      {
        (ChipFamily.Gen3_Select_SIP, ChipFamily.Gen3_Select_Isolated),
        (ChipFamily.Gen3_Select_SIP, ChipFamily.Gen3_ZC_Select_Isolated)
      };

    public static bool IsCompatibiltySpecialCase(ChipFamily family1, ChipFamily family2)
    {
      foreach(var mapping in _mappings)
      {
        if((mapping.Family1 == family1 && mapping.Family2 == family2) || (mapping.Family1 == family2 && mapping.Family2 == family1))
        {
          return true;
        }
      }
      return false;
    }
  }
}
