/*
 * Holds an action's settings read from its metadata. Update clears earlier warnings and reads the
 * title, description, edition list, group and expanded flag. It then records a warning for any key
 * outside those five.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Common;

namespace ValUE.Business.Plugins
{
  public class PluginActionConfig
  {
    public string Title { get; private set; }
    public string Description { get; private set; }

    public ValUEEdition[] Editions { get; private set; } = new ValUEEdition[0];
    /// <summary>
    /// An empty edition list means the action applies to every edition, so MatchesEdition is then
    /// true whatever the current edition is.
    /// </summary>
    public bool IsAnyEdition => Editions.Length == 0;
    public bool IsSpecificEdition => !IsAnyEdition;
    public bool MatchesEdition => IsAnyEdition || Editions.Contains(ValUEEnv.Edition);

    public string Group { get; private set; }

    public bool? Expanded { get; private set; }

    public IEnumerable<string> Warnings => _warnings;
    private List<string> _warnings = new List<string>();

    public void Update(MetadataPropertyCollection metadata)
    {
      _warnings.Clear();

      Title = metadata.GetOrNull("Title");
      Description = metadata.GetOrNull("Description");

      // If the edition entry is absent or fails to parse, the list falls back to empty, which
      // counts as any edition.
      Editions = PluginConfig.TryParseEnumArrayOptional<ValUEEdition>("Edition", metadata, _warnings, out var value) ? value : new ValUEEdition[0];

      Group = metadata.GetOrEmpty("Group");

      Expanded = PluginConfig.ParseBooleanNullable("Expanded", metadata, _warnings);

      PluginConfig.ValidateUnexpected(new List<string>()
      {
        "Title",
        "Description",
        "Edition",
        "Group",
        "Expanded"
      }, metadata, _warnings);
    }
  }
}
