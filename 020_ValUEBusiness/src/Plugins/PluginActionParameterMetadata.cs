/*
 * Metadata collection with typed shortcuts for a parameter's common keys. Each read looks the key
 * up again, and Default falls back to DefaultFilter when Default gives null.
 */
namespace ValUE.Business.Plugins
{

  public class PluginActionParameterMetadata : MetadataPropertyCollection
  {
    //
    // Metadata Properties
    //

    #region Accessors

    public string Title           => GetOrNull("Title");
    public string Options         => GetOrNull("Options");
    public string Default         => GetOrNull("Default") ?? GetOrNull("DefaultFilter");
    public string Pattern         => GetOrNull("Pattern");
    public string Filter          => GetOrNull("Filter");

    #endregion
  }
}
