/*
 * Represents one parameter of a plugin action at run time: it holds the current value, validates
 * and formats it, and builds the list of selectable options. The constructor subscribes to
 * network-discovery events, then runs Init, RefreshOptions and SetDefault in that order. Value
 * changes, option changes and progress reports are each published through the shared event
 * aggregator. Chip-connection parameters rebuild their options and drop stale selections when
 * discovery reports a topology change for the relevant port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PubSubEvents = Privito.Common.PubSubEvents;
using Privito.Abstractions;
using Privito.Common;
using Privito.Helpers;

namespace ValUE.Business.Plugins
{
  public class PluginActionParameter
  {
    //
    // Initialization
    //

    public PluginActionParameter(PluginAction action, PluginActionParameterDefinition definition)
    {
      Action = action;
      Definition = definition;

      // Subscribed before the first option load so later topology changes reach
      // HandleNetworkDiscoveryCompleted.
      PubSubEvents.EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(HandleNetworkDiscoveryCompleted);

      // Order matters here. Init stores the progress object, which the Value setter would refuse
      // to assign. SetDefault may pick the first option, so Options must already be filled by
      // RefreshOptions.
      Init();
      RefreshOptions();
      SetDefault();
    }

    //
    // Plugin Action Parameter Definition
    //

    #region Accessors

    public PluginAction Action { get; }
    public PluginActionParameterDefinition Definition { get; }

    #endregion

    public Plugin Plugin => Action.Plugin;
    public Type Type => Definition.Type;
    public string Name => Definition.Name;
    public PluginActionParameterConfig Config => Definition.Config;
    public bool IsInput => Definition.IsInput;
    public bool IsOutput => Definition.IsOutput;
    public bool IsConfigurable => Definition.IsConfigurable;
    public bool IsArray => Definition.IsArray;
    public bool IsEnum => Definition.IsEnum;
    public bool IsEnumArray => Definition.IsEnumArray;
    public bool IsChipConnection => Definition.IsChipConnection;
    public bool IsChipConnectionArray => Definition.IsChipConnectionArray;
    public bool IsProgress => Definition.IsProgress;
    public bool IsCancellationToken => Definition.IsCancellationToken;
    public bool HasOptions => Definition.HasOptions;
    public bool HasStaticOptions => Definition.HasStaticOptions;
    public bool HasDynamicOptions => Definition.HasDynamicOptions;

    public string Title => Definition.Title;

    public bool IsButtonsTemplate => Definition.IsButtonsTemplate;

    //
    // Value
    //

    public PluginActionParameterOptionCollection Options => _options;
    private PluginActionParameterOptionCollection _options;

    public bool IsValid
    {
      get
      {
        // Non-configurable and progress parameters are not checked, so they always report valid.
        if (!IsConfigurable || IsProgress)
          return true;

        return ValidateValue(Value) == null;
      }
    }
    public object Value
    {
      get => _value;
      // Progress parameters keep the Progress object from Init and reject any reassignment. An
      // event is published only when Equals reports a difference, so assigning the same value
      // twice publishes once.
      set
      {
        if (IsProgress)
          throw new Exception($"Can not change parameter of type {Type}.");

        var oldValue = _value;
        _value = value;
        if (!Equals(oldValue, _value))
        {
          PubSubEvents.EventAggregator.Publish(new PluginActionParameterValueChangedEvent(this, oldValue, _value));
        }
      }
    }
    public string ValueString => FormatValue(Value);
    /// <summary>
    /// A string value is parsed into the parameter type on each read, so this can throw when the
    /// text does not parse.
    /// </summary>
    public object ValueEffective => Value is string x ? ParseValue(x) : Value;
    private object _value;

    public bool IsValidValue(object value) => IsValidValue(value, Type);
    private bool IsValidValue(object value, Type type) => ValidateValue(value, type) == null;

    public string ValidateValue(object value) => ValidateValue(value, Type);
    /// <summary>
    /// Returns null when valid, otherwise a message. Strings are first parsed to the target type,
    /// and a parse exception's message becomes the result. The value's exact runtime type must then
    /// equal type, so a derived type fails. Required and Pattern apply only when the value is still
    /// a string, that is, when type is string.
    /// </summary>
    private string ValidateValue(object value, Type type)
    {
      if (value == null)
        return "Value can not be null.";

      if (value is string xs)
      {
        try
        {
          value = ParseValue(xs, type);
        }
        catch (Exception ex)
        {
          return ex.Message;
        }
      }

      if (value.GetType() != type)
        return "Value type mismatch.";

      if (value is string xss)
      {
        if (Config.Required && string.IsNullOrWhiteSpace(xss))
          return "Value is required.";

        // Regex.IsMatch accepts a match anywhere unless the pattern is anchored; for example,
        // pattern "[0-9]+" accepts "a1".
        if (Config.Pattern != null && !Regex.IsMatch(xss, Config.Pattern))
          return $"Value does not match pattern \"{Config.Pattern}\".";
      }

      return null;
    }
    /// <summary>
    /// Produces the text behind ValueString: null gives an empty string, byte arrays become hex
    /// with no separator, and other arrays are joined with commas, so an int array {1,2} gives
    /// "1,2".
    /// </summary>
    private string FormatValue(object value)
    {
      if (value == null)
        return string.Empty;

      if (value is string x)
        return x;

      if (value is byte[] xb)
        return HexString.ToHex(xb, "");

      if (value.GetType().IsArray)
        return string.Join(",", ((IEnumerable)value).Cast<object>());

      return value.ToString();
    }
    private object ParseValue(string value) => ParseValue(value, Type);
    private object ParseValue(string value, Type type)
    {
      if (PluginActionParameterDefinition.IsConfigurableStruct(type))
        return PluginActionParameterDefinition.ParseStruct(value, type);

      return Converter.Convert(value, type);
    }

    //
    // Options
    //

    private void Init()
    {
      // Progress reports are republished as progress events. Progress<T> raises ProgressChanged on
      // the synchronization context captured at construction, when there is one.
      if (IsProgress)
      {
        var progress = new Progress<string>();
        progress.ProgressChanged += (s, e) => PubSubEvents.EventAggregator.Publish(new PluginActionParameterProgressChangedEvent(this, e));
        _value = progress;
      }
    }

    /// <summary>
    /// Rebuilds Options and reconciles a local copy of the value with them. The value is assigned
    /// back last through the setter, so any value-changed event follows the options-changed event.
    /// </summary>
    private void RefreshOptions()
    {
      if (!HasOptions)
        return;

      var options = Array.Empty<PluginActionParameterOption>();
      var value = Value;
      if (IsChipConnectionArray)
      {
        var availableChips = GetOptionsChips();
        options = MapOptions(availableChips);

        var valueNewList = new List<ChipConnection>();
        // Keeps only the selected chips that are still available, in their existing order; a null
        // selection becomes an empty array.
        foreach (var x in (ChipConnection[])value ?? Enumerable.Empty<ChipConnection>())
        {
          if (availableChips.Contains(x))
            valueNewList.Add(x);
        }
        value = valueNewList.ToArray();
      }
      else if (IsChipConnection)
      {
        var availableChips = GetOptionsChips();
        options = MapOptions(availableChips);

        // With no current chip, take the only available chip if there is exactly one, otherwise
        // whatever FirstOrNull finds for the configured default. Any value not in the list is then
        // cleared to null.
        if (value == null)
        {
          if (availableChips.Count == 1)
          {
            value = availableChips[0];
          }
          else if (Config.Default != null)
          {
            value = availableChips.FirstOrNull(Config.Default);
          }
        }
        if (!availableChips.Contains(value))
          value = null;
      }
      else
      {
        // For arrays the options describe the element type, so an enum array offers each enum
        // member.
        var optionsType = IsArray ? Type.GetElementType() : Type;
        var values = GetOptions(optionsType);
        options = MapOptions(values);
      }

      _options = new PluginActionParameterOptionCollection(options);
      PubSubEvents.EventAggregator.Publish(new PluginActionParameterOptionsChangedEvent(this));

      Value = value;
    }

    /// <summary>
    /// Starts from an empty array, swaps in all members for enums, and lets a configured Options
    /// string replace either when it is valid for the current array's type.
    /// </summary>
    private Array GetOptions(Type type)
    {
      var values = Converter.CreateArray(type);

      if (type.IsEnum)
        values = Enum.GetValues(type);

      if (Config.Options != null && IsValidValue(Config.Options, values.GetType()))
        values = (Array)ParseValue(Config.Options, values.GetType());

      return values;
    }

    /// <summary>
    /// Picks the chip source from the plugin's level: the host connection, the plugin's port (none
    /// without a port), or just the plugin's own chip. It then narrows by family, protocol and
    /// filter in turn, so the filters combine as AND. Families are OR-ed, so families A and B give
    /// "@.Family == 'A' || @.Family == 'B'".
    /// </summary>
    private ChipConnectionCollection GetOptionsChips()
    {
      var chips = new ChipConnectionCollection();

      if (Action.Plugin.Config.IsOnlineToolsLevel)
        chips = Host.Instance.Connection.Chips;
      else if (Action.Plugin.Config.IsPortOrTopologyLevel && Action.Plugin.Port != null)
        chips = Action.Plugin.Port.Connection.Chips;
      else if (Action.Plugin.Config.IsChipLevel)
        chips = new ChipConnectionCollection(new [] { Action.Plugin.Chip.Connection });

      if (Action.Plugin.Config.IsSpecificFamily)
      {
        var query = string.Join(" || ", Action.Plugin.Config.Families.Select(x => $"@.Family == '{x}'"));
        chips = chips.FindChips(query);
      }

      if (Action.Plugin.Config.IsSpecificProtocol)
        chips = chips.FindChips($"@.Protocol == '{Action.Plugin.Config.Protocol}'");

      if (Config.Filter != null)
        chips = chips.FindChips(Config.Filter);

      return chips;
    }

    /// <summary>
    /// Distinct uses default equality, so repeated values yield one option, kept in order of first
    /// appearance.
    /// </summary>
    private PluginActionParameterOption[] MapOptions(IEnumerable values) => values.Cast<object>().Distinct().Select(x => new PluginActionParameterOption(this, x)).ToArray();

    /// <summary>
    /// Single chip connections keep what RefreshOptions chose. A missing Default fails validation
    /// and falls to the else branch. A parsed default is kept only if it formats back to the
    /// Default text exactly; otherwise the raw string is stored. For example, "007" for an int
    /// formats as "7", so Value stays "007".
    /// </summary>
    private void SetDefault()
    {
      if (IsConfigurable && !IsChipConnection && !IsProgress)
      {
        if (IsInput && IsValidValue(Config.Default))
        {
          Value = ParseValue(Config.Default);
          if (ValueString != Config.Default)
          {
            Value = Config.Default;
            return;
          }
        }
        else
        {
          if (HasStaticOptions && IsButtonsTemplate)
          {
            Value = Options.FirstOrDefault()?.Value;
            return;
          }

          Value = Definition.TypeDefaultValue;
        }
      }
    }

    //
    // Event Handlers
    //

    private void HandleNetworkDiscoveryCompleted(NetworkDiscoveryCompletedEvent e)
    {
      // Reacts only for chip parameters, only on a topology change, and only at online-tools level
      // or at port level on the event network's port.
      if ((IsChipConnection || IsChipConnectionArray) && e.TopologyChanged)
      {
        if (Plugin.Config.IsOnlineToolsLevel || (Plugin.Config.IsPortOrTopologyLevel && Plugin.Port == e.Network.Port))
        {
          RefreshOptions();
        }
      }
    }
  }
}
