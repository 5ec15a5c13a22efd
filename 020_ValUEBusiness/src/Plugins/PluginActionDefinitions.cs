/*
 * Describes a plugin action by reflecting over its method. Each action definition holds the
 * MethodInfo, one parameter definition per method parameter, metadata read from attributes, and a
 * config updated from that metadata. Parameter definitions check their type against a fixed table,
 * plus rules for enums, arrays, by-ref types, IProgress<string> and flat structs. From the type
 * they also derive whether the parameter is an input or an output, whether it is configurable, and
 * whether it offers option lists. Structs are filled from a hex string by reading each field in
 * declaration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Privito.Communication;
using Privito.Common;
using Privito.Common.Interfaces;
using Privito.Common.Bytes;
using Privito.Discovering;
using Privito.Images;
using Privito.Discovering.Hif;
using Privito.Helpers;
using Tools.Scripting;
using ValUE.Common.Logging;
using ValUE.Common.Utilities;
using System.IO.Ports;
using Privito.Common.PubSubEvents;

namespace ValUE.Business.Plugins {
    public class PluginActionDefinition {

        /// <summary>
        /// The parameters are built first, so an unsupported parameter type throws
        /// ArgumentException and no action definition is produced.
        /// </summary>
        public PluginActionDefinition(MethodInfo info) {

            Info = info;

            Parameters = info.GetParameters()
                             .Select(x => new PluginActionParameterDefinition(this, x))
                             .ToArray();

            Metadata.AddFromAttributes(info);

            Config.Update(Metadata);
        }

        public MethodInfo Info { get; }

        public Type ReturnType => Info.ReturnType;
        public bool HasReturn => ReturnType != typeof(void);

        public string Name => Info.Name;
        /// <summary>
        /// Falls back to the method name when the config sets no title.
        /// </summary>
        public string Title => Config.Title ?? Name;
        public IEnumerable<PluginActionParameterDefinition> Parameters { get; private set; } = Enumerable.Empty<PluginActionParameterDefinition>();

        public MetadataPropertyCollection Metadata { get; } = new MetadataPropertyCollection();
        public PluginActionConfig Config { get; } = new PluginActionConfig();
    }

    public class PluginActionGroupDefinition {
        public PluginActionGroupDefinition(string name) {
            Name = name;
        }

        public string Name { get; }

        public MetadataPropertyCollection Metadata { get; } = new MetadataPropertyCollection();
    }

    public class PluginActionParameterDefinition {
        /// <summary>
        /// Lists the known scalar types, each with a configurable flag and a default. Only bool
        /// (false) and string (empty) carry a default. CancellationToken is accepted but not
        /// configurable.
        /// </summary>
        private static Dictionary<Type, PluginActionParameterDefinition.TypeInfo> _types = new List<TypeInfo> {
            new TypeInfo(typeof(bool),                         true,  false    ),
            new TypeInfo(typeof(sbyte),                        true            ),
            new TypeInfo(typeof(short),                        true            ),
            new TypeInfo(typeof(int),                          true            ),
            new TypeInfo(typeof(long),                         true            ),
            new TypeInfo(typeof(IntPtr),                       true            ),
            new TypeInfo(typeof(byte),                         true            ),
            new TypeInfo(typeof(ushort),                       true            ),
            new TypeInfo(typeof(uint),                         true            ),
            new TypeInfo(typeof(ulong),                        true            ),
            new TypeInfo(typeof(UIntPtr),                      true            ),
            new TypeInfo(typeof(float),                        true            ),
            new TypeInfo(typeof(double),                       true            ),
            new TypeInfo(typeof(decimal),                      true            ),
            new TypeInfo(typeof(string),                       true,  string.Empty),
            new TypeInfo(typeof(Privito.Helpers.ChipConnection), true           ),
            new TypeInfo(typeof(System.Threading.CancellationToken), false     ),
        }.ToDictionary(x => x.Type);

        public PluginActionParameterDefinition(PluginActionDefinition action, ParameterInfo info) {

            if (!IsSupportedType(info.ParameterType)) {
                throw new ArgumentException($"Unsupported parameter type: {info.ParameterType}");
            }

            Action = action;
            Info = info;
            // For ref and out parameters the element type is kept, so ref int gives Type int while
            // IsOutput still checks the by-ref parameter type.
            Type = Info.ParameterType.IsByRef ? Info.ParameterType.GetElementType() : Info.ParameterType;
            Name = Info.Name;

            Metadata.AddFromAttributes(info);

            Config.Update(this);
        }

        public PluginActionDefinition Action { get; }
        public ParameterInfo Info { get; }
        public Type Type { get; }

        public MetadataPropertyCollection Metadata { get; } = new MetadataPropertyCollection();
        public PluginActionParameterConfig Config { get; } = new PluginActionParameterConfig();

        public string Name { get; }

        public bool IsInput => !IsOutput;

        /// <summary>
        /// Out and ref parameters count as outputs unless marked [In]; an IProgress&lt;string&gt;
        /// parameter is an output too.
        /// </summary>
        public bool IsOutput => IsProgress || (Info.ParameterType.IsByRef && !Info.IsIn);

        public bool IsConfigurable => IsConfigurableType(Type);

        /// <summary>
        /// byte[] is set apart from other arrays, so IsArray is false for it.
        /// </summary>
        public bool IsArray => Type.IsArray && !IsByteArray;

        public bool IsByteArray => Type == typeof(byte[]);

        public bool IsEnum => Type.IsEnum;

        public bool IsEnumArray => Type.IsArray && Type.GetElementType().IsEnum;

        public bool IsChipConnection => Type == typeof(Privito.Helpers.ChipConnection);

        public bool IsChipConnectionArray => Type == typeof(Privito.Helpers.ChipConnection[]);

        public bool IsProgress => Type == typeof(IProgress<string>);

        public bool IsCancellationToken => Type == typeof(System.Threading.CancellationToken);

        public object TypeDefaultValue {
            get {
                // Any array, including byte[], gets an empty array of its element type. Types
                // outside the table, such as enums and structs, get null, as do the numeric
                // entries, which store no default.
                if (Type.IsArray) {
                    return Converter.CreateArray(Type.GetElementType(), Enumerable.Empty<object>());
                }
                if (!_types.TryGetValue(Type, out var typeInfo)) {
                    return null;
                }
                return typeInfo.Default;
            }
        }

        public string Title {
            get {
                // When this is the action's only Buttons-template parameter, an unset title
                // becomes empty instead of falling back to the parameter name.
                if (IsButtonsTemplate && Action.Parameters.Count(x => x.IsButtonsTemplate) == 1) {
                    return Config.Title ?? string.Empty;
                }
                return Config.Title ?? Name;
            }
        }

        public bool HasOptions => HasStaticOptions || HasDynamicOptions;

        public bool HasStaticOptions => Config.Options != null || IsEnum || IsEnumArray;

        public bool HasDynamicOptions => IsChipConnection || IsChipConnectionArray;

        public bool IsButtonsTemplate => Config.Template == PluginParameterTemplate.Buttons;

        public static bool IsSupportedType(Type type) {

            if (type == typeof(IProgress<string>)) return true;

            // Arrays and by-ref types are unwrapped once: int[] and ref int are accepted, but
            // int[][] and ref int[] are rejected because their element type is itself an array.
            if (type.IsArray || type.IsByRef) {
                var elementType = type.GetElementType();
                return !elementType.IsArray && IsSupportedType(elementType);
            }

            return type.IsEnum || _types.ContainsKey(type) || IsSupportedStruct(type);
        }

        public static bool IsConfigurableType(Type type) {

            if (type == typeof(IProgress<string>)) return true;

            if (type.IsArray || type.IsByRef) {
                var elementType = type.GetElementType();
                return !elementType.IsArray && IsConfigurableType(elementType);
            }

            // && binds tighter than ||, so a table entry counts only when its configurable flag is
            // set, while enums and flat structs always count.
            return type.IsEnum || _types.ContainsKey(type) && _types[type].IsConfigurable || IsConfigurableStruct(type);
        }

        public static bool IsSupportedStruct(Type type) {

            // Only non-primitive, non-enum value types qualify. They need at least one public
            // field, and every public field must be primitive or an enum, so a struct with a
            // decimal or string field is refused.
            if (!type.IsValueType || type.IsPrimitive || type.IsEnum) return false;

            var fields = type.GetFields();
            if (fields.Length == 0) return false;

            foreach (var field in fields) {
                if (!field.FieldType.IsPrimitive && !field.FieldType.IsEnum) return false;
            }

            return true;
        }

        public static bool IsConfigurableStruct(Type type) {
            return IsSupportedStruct(type);
        }

        public static object ParseStruct(string hex, Type type) {
            // The hex string is turned into bytes, and each field is read from them in turn, with
            // the reader moving forward by that field's type.
            var br = new ByteReader(HexString.ToBytes(hex));
            var obj = Activator.CreateInstance(type);
            // GetFields does not guarantee declaration order, so the fields are sorted by metadata
            // token to read bytes in the order they are declared. SetValue changes the boxed
            // instance, which is the object returned.
            foreach (var field in type.GetFields().OrderBy(x => x.MetadataToken)) {
                var value = br.ReadType(field.FieldType);
                field.SetValue(obj, value);
            }
            return obj;
        }

        /// <summary>
        /// Gives names to the tuple items of one table row; the two-argument constructor leaves the
        /// default null.
        /// </summary>
        private class TypeInfo : Tuple<Type, bool, object> {
            public Type Type => Item1;
            public bool IsConfigurable => Item2;
            public object Default => Item3;

            public TypeInfo(Type type, bool configurable) : this(type, configurable, null) { }

            public TypeInfo(Type type, bool configurable, object @default) : base(type, configurable, @default) { }
        }
    }
}
