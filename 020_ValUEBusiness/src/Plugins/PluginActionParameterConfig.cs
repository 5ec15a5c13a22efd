/*
 * Reads a parameter's settings from its definition's metadata. Update clears previous warnings and
 * reads the title, options text, template, default, pattern, filter and required flag. It then
 * appends style entries and warns about keys outside the known list. The template comes from
 * metadata when present, otherwise from the parameter's shape. PluginParameterStyleItem holds one
 * property/value pair of the style list.
 */
using System.Collections.Generic;

namespace ValUE.Business.Plugins
{
  public class PluginParameterStyleItem
  {
    public string Property { get; set; }
    public string Value { get; set; }
  }

  public class PluginActionParameterConfig
  {
    public string Title { get; private set; }

    public string Options { get; private set; }
    public PluginParameterTemplate Template { get; private set; }
    public string Default { get; private set; }

    public string Pattern { get; private set; }
    public string Filter { get; private set; }

    public bool Required { get; private set; }

    public IEnumerable<PluginParameterStyleItem> Style => _style;
    public IEnumerable<string> Warnings => _warnings;

    private List<PluginParameterStyleItem> _style = new List<PluginParameterStyleItem>();
    private List<string> _warnings = new List<string>();

    public void Update(PluginActionParameterDefinition definition)
    {
      var metadata = definition.Metadata;

      _warnings.Clear();

      Title = metadata.GetOrNull("Title");
      Options = metadata.GetOrNull("Options");
      Template = GetTemplate(definition);
      // Default wins over DefaultFilter when both are set.
      Default = metadata.GetOrNull("Default") ?? metadata.GetOrNull("DefaultFilter");
      Pattern = metadata.GetOrNull("Pattern");
      Filter = metadata.GetOrNull("Filter");
      Required = PluginConfig.ParseBooleanOptional("Required", metadata, _warnings);

      // Unlike _warnings, _style is not cleared here, so each Update call appends its style
      // entries.
      LoadStyle(definition.Metadata);

      PluginConfig.ValidateUnexpected(new List<string>()
      {
        "Title",
        "Options",
        "Template",
        "DefaultFilter",
        "Default",
        "Pattern",
        "Filter",
        "Required"
      }, metadata, _warnings);
    }

    private PluginParameterTemplate GetTemplate(PluginActionParameterDefinition definition)
    {
      var result = PluginConfig.TryParseEnumOptional<PluginParameterTemplate>("Template", definition.Metadata, _warnings, out var template) ? template : GetDefaultTemplate(definition);
      ValidateTemplate(definition);
      return result;
    }

    /// <summary>
    /// Output parameters get a progress display or a text block. Inputs with options get check
    /// boxes for arrays and a combo box otherwise, so an int[] with options maps to CheckBoxes. A
    /// bool input without options gets a check box, and anything else a text box.
    /// </summary>
    private PluginParameterTemplate GetDefaultTemplate(PluginActionParameterDefinition definition)
    {
      if (definition.IsOutput)
      {
        if (definition.IsProgress)
          return PluginParameterTemplate.Progress;

        return PluginParameterTemplate.TextBlock;
      }

      if (definition.HasOptions)
      {
        if (definition.IsArray)
          return PluginParameterTemplate.CheckBoxes;

        return PluginParameterTemplate.ComboBox;
      }

      if (definition.Type == typeof(bool))
        return PluginParameterTemplate.CheckBox;

      return PluginParameterTemplate.TextBox;
    }

    private void ValidateTemplate(PluginActionParameterDefinition definition)
    {
    }

    /// <summary>
    /// Accepts two forms. The first is a Style entry such as "color:red;width:10", split on
    /// semicolons (empty pieces dropped) into pairs at the colon. The second is individual keys
    /// such as "Style.Width", where the text after the six-character prefix is the property, here
    /// "Width".
    /// </summary>
    private void LoadStyle(MetadataPropertyCollection metadata)
    {
      foreach (var x in metadata)
      {
        if (x.Name == "Style")
        {
          var split = x.Value.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
          foreach (var i in split)
          {
            Privito.Common.Converter.ParseKeyValueString(i, ":", out var property, out var value);
            _style.Add(new PluginParameterStyleItem() { Property = property, Value = value });
          }
        }
        else if (x.Name.StartsWith("Style."))
        {
          var property = x.Name.Substring(6);
          var value = x.Value;
          _style.Add(new PluginParameterStyleItem() { Property = property, Value = value });
        }
      }
    }
  }
}
