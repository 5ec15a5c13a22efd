using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Privito.Common.PubSubEvents;
using Tools.Scripting;
using ValUE.Common.Settings;
using ValUE.Common;
using ValUE.Common.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Privito.Common;
using Privito.Common.Threading;

namespace ValUE.Business.Plugins
{
	/// <summary>
	/// A plugin as defined in a script file
	/// </summary>
	public class PluginDefinition
	{
		#region Constructors

		public PluginDefinition(string path)
		{
			Path = path;
			// The constructor loads immediately, so every property is filled once construction
			// returns, whether loading succeeded or failed.
			Load();
		}

		#endregion

		#region Fields

		private ThreadSafeGuard _loadGuard = new ThreadSafeGuard();

		#endregion

		#region Properties

		/// <summary>
		/// Gets the path of the script file that contains the definition
		/// </summary>
		public string Path { get; }

		public string LocalPath => Path.Replace(ValUESettings.LocalDirectory, string.Empty);

		/// <summary>
		/// Gets the collection of metadata properties (merged from file location and attributes)
		/// </summary>
		public MetadataPropertyCollection Metadata { get; } = new MetadataPropertyCollection();

		/// <summary>
		/// Gets the plugin configuration
		/// </summary>
		public PluginConfig Config { get; } = new PluginConfig();

		/// <summary>
		/// Gets the list of load warnings
		/// </summary>
		public IEnumerable<string> Warnings => Config.Warnings.Concat(_warnings);
		private List<string> _warnings = new List<string>();

		/// <summary>
		/// Gets the compiled script, or null if script has not been compiled
		/// </summary>
		public ScriptCompilation Compilation { get; private set; }

		/// <summary>
		/// Gets the syntax tree of the file. May be null if Compilation is null.
		/// </summary>
		public SyntaxTree SyntaxTree { get; private set; }

		/// <summary>
		/// Gets the list of actions. Empty list if loading has failed.
		/// </summary>
		public IEnumerable<PluginActionDefinition> Actions { get; private set; }

		/// <summary>
		/// Gets the list of actions groups
		/// </summary>
		public IEnumerable<PluginActionGroupDefinition> ActionGroups { get; private set; }

		/// <summary>
		/// Gets the init action which will be executed at start, or null if no plugin action
		/// matches the configured init action name
		/// </summary>
		public PluginActionDefinition InitAction { get; private set; }

		/// <summary>
		/// Gets the loading exception, or null if no error occured
		/// </summary>
		public Exception LoadError { get; private set; }

		#endregion

		#region Derived Properties

		public PluginType Type => Config.Type;

		/// <summary>
		/// Gets the plugin name, which is the file name without extension.
		/// </summary>
		public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

		/// <summary>
		/// Gets the plugin title for views.
		/// </summary>
		public string Title => Config.Title;

		/// <summary>
		/// Gets whether the plugin has been loaded at least once.
		/// </summary>
		public bool IsLoaded => Compilation != null || LoadError != null;

		/// <summary>
		/// Gets whether the plugin appears to work properly.
		/// </summary>
		public bool IsValid => IsLoaded && LoadError == null;

		#endregion

		#region Public Methods

		/// <summary>
		/// Loads the plugin script and updates all properties
		/// </summary>
		public void Load()
		{
			// A load already in progress makes this call return at once without reloading or
			// publishing an event.
			if (!_loadGuard.TryLock())
			{
				return;
			}

			_warnings.Clear();
			try
			{
				bool wasEncrypted;
				var code = EncDec.ReadFile(Path, out wasEncrypted);
				// In the Professional and SpecVerification editions a plain-text script is
				// rejected and recorded as the load error.
				if (!wasEncrypted && EncryptionExpected)
				{
					throw new Exception("Plugin is not encrypted.");
				}

				var compiler = new CSharpScriptCompiler();
				Compilation = compiler.Compile2(new[] { code }, new ScriptContext());
				// The syntax tree must be set before LoadActions, which sorts the actions by
				// declaration order in this tree.
				SyntaxTree = compiler.ParseSyntaxTree(code);
				Actions = LoadActions();
				ActionGroups = Actions.GroupBy(x => x.Config.Group)
					.Select(x => new PluginActionGroupDefinition(x.Key)).ToArray();
				LoadError = null;
			}
			catch (Exception ex)
			{
				// On failure all load results are reset so callers see empty actions and groups,
				// never values left from an earlier load.
				Compilation = null;
				SyntaxTree = null;
				Actions = Enumerable.Empty<PluginActionDefinition>();
				ActionGroups = Enumerable.Empty<PluginActionGroupDefinition>();
				LoadError = ex;
			}
			finally
			{
				_loadGuard.Unlock();
			}

			// Metadata and config are rebuilt outside the guard and also after a failed load, so
			// folder-based metadata is still available for an invalid plugin.
			UpdateMetadata();
			Config.Update(Metadata);

			// SingleOrDefault throws if two actions share the init action name.
			InitAction = Actions.SingleOrDefault(x => x.Name == Config.InitAction);

			EventAggregator.Publish(new PluginDefinitionLoadedEvent(this));

			if (LoadError == null)
			{
				Logs.Default.Info("Plugin " + LocalPath + " loaded successfully.");
			}
			else
			{
				Logs.Default.Error("Plugin " + LocalPath + " loaded with error: " +
					ExceptionFormatter.FormatShort(LoadError, false));
			}
		}

		public bool AppliesTo(Chip chip)
		{
			return Config.MatchesEdition &&
				Config.IsChipLevel &&
				Config.MatchesFamily(chip.Family) &&
				Config.MatchesProtocol(chip.Protocol);
		}

		public bool AppliesToPort(Port port)
		{
			return Config.MatchesEdition &&
				Config.IsPortLevel &&
				port.Chips.Any(x => Config.MatchesFamily(x.Family)) &&
				Config.MatchesProtocol(port.Protocol);
		}

		public bool AppliesToTopology(Port port)
		{
			return Config.MatchesEdition &&
				Config.IsTopologyLevel &&
				port.Chips.Any(x => Config.MatchesFamily(x.Family)) &&
				Config.MatchesProtocol(port.Protocol);
		}

		public bool AppliesToOfflineTools => Config.MatchesEdition && Config.IsOfflineToolsLevel;

		public bool AppliesToOnlineTools => Config.MatchesEdition && Config.IsOnlineToolsLevel;

		#endregion

		#region Private Methods

		private IEnumerable<PluginActionDefinition> LoadActions()
		{
			var actions = new List<PluginActionDefinition>();
			// Only public instance methods declared on the script type itself become actions;
			// property accessors and other special-name methods are excluded.
			var methods = Compilation.DefaultScript.Type.GetMethods(BindingFlags.DeclaredOnly |
				BindingFlags.Public | BindingFlags.Instance).Where(x => !x.IsSpecialName).ToArray();
			foreach (var method in methods)
			{
				var isValid = true;
				foreach (var parameter in method.GetParameters())
				{
					if (!PluginActionParameterDefinition.IsSupportedType(parameter.ParameterType))
					{
						_warnings.Add(string.Format("Plugin method \"{0}\" has parameter \"{1}\" " +
							"of unsupported type \"{2}\". Either make method private or remove parameter.",
							method.Name, parameter.Name, parameter.ParameterType));
						isValid = false;
					}
				}

				if (isValid)
				{
					actions.Add(new PluginActionDefinition(method));
				}
			}

			// Actions follow their order of declaration in the script file rather than reflection
			// order.
			actions.Sort(new ActionComparer(SyntaxTree));

			return actions;
		}

		private void UpdateMetadata()
		{
			Metadata.Clear();

			// The file name is the default title; a Title attribute added later overrides it.
			Metadata.Add("Title", System.IO.Path.GetFileNameWithoutExtension(Path));

			var file = new FileInfo(Path);
			var dir = file.Directory;
			// Walks up to the nearest ancestor folder named "Plugins"; UpdateMetadata throws if
			// none is found.
			while (dir != null && dir.Name != "Plugins")
			{
				dir = dir.Parent;
			}

			if (dir == null)
			{
				throw new Exception("Could not find Plugins root folder.");
			}

			Metadata.Add("Type", PluginType.Actions.ToString());
			// Plugins/Type/file.cs takes its type from the folder; Plugins/Type/Family/file.cs is
			// also marked chip-level for that family. Deeper files keep the Actions type.
			if (file.Directory.Parent.FullName == dir.FullName)
			{
				Metadata.Add("Type", file.Directory.Name);
			}
			else if (file.Directory.Parent.Parent.FullName == dir.FullName)
			{
				Metadata.Add("Type", file.Directory.Parent.Name);
				Metadata.Add("Level", "Chip");
				Metadata.Add("Families", file.Directory.Name);
			}

			if (Compilation != null)
			{
				// Attributes are added last, so they replace values taken from the folder layout.
				Metadata.AddFromAttributes(Compilation.DefaultScript.Type);
			}

			// Entries named "[Group].Prop" are copied onto the action group with that name; groups
			// that do not exist are ignored.
			foreach (var item in Metadata)
			{
				if (item.GroupName != null)
				{
					var group = ActionGroups.SingleOrDefault(x => x.Name == item.GroupName);
					if (group != null)
					{
						group.Metadata.Add(item.PropertyName, item.Value);
					}
				}
			}
		}

		public static bool EncryptionExpected => ValUEEnv.Edition == ValUEEdition.Professional ||
			ValUEEnv.Edition == ValUEEdition.SpecVerification;

		#endregion

		#region Helper Classes

		/// <summary>
		/// Orders actions by the position of the first method declaration with the same name in the
		/// syntax tree.
		/// </summary>
		private class ActionComparer : IComparer<PluginActionDefinition>
		{
			private SyntaxTree _tree;
			private MethodDeclarationSyntax[] _methods;

			public ActionComparer(SyntaxTree tree)
			{
				_tree = tree;
				_methods = tree.GetRoot().DescendantNodes().OfType<MethodDeclarationSyntax>().ToArray();
			}

			public int Compare(PluginActionDefinition x, PluginActionDefinition y)
			{
				var xIndex = -1;
				var yIndex = -1;
				for (var i = 0; i < _methods.Length; i++)
				{
					var method = _methods[i];
					// The else means a method cannot set both indexes, so two actions with the
					// same name keep yIndex at -1 and sort after x.
					if (method.Identifier.ValueText == x.Name)
					{
						xIndex = i;
					}
					else if (method.Identifier.ValueText == y.Name)
					{
						yIndex = i;
					}

					if (xIndex >= 0 && yIndex >= 0)
					{
						break;
					}
				}

				// A name not found keeps index -1 and sorts before all found names.
				return Comparer<int>.Default.Compare(xIndex, yIndex);
			}
		}

		#endregion
	}

	public class PluginDefinitionLoadedEvent
	{
		public PluginDefinitionLoadedEvent(PluginDefinition definition) => PluginDefinition = definition;
		public PluginDefinition PluginDefinition { get; }
	}

	public class PluginLoadedEvent
	{
		public PluginLoadedEvent(Plugin plugin) => Plugin = plugin;
		public Plugin Plugin { get; }
	}

	public class PluginActionExecutingEvent
	{
		public PluginActionExecutingEvent(PluginAction action) => Action = action;
		public PluginAction Action { get; }
	}

	public class PluginActionExecutedEvent
	{
		public PluginActionExecutedEvent(PluginAction action) => Action = action;
		public PluginAction Action { get; }
	}
}
