using System;
using System.Reflection;

namespace Tools.Scripting
{
    /// <summary>
    /// One run state of a script: its injected members and, created on first need, an instance of
    /// the script type for instance members.
    /// </summary>
    public class ScriptExecution
    {
        internal const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        private object _instance;

        public ScriptExecution(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public object Instance => _instance ?? (_instance = Activator.CreateInstance(Type, true));

        /// <summary>
        /// Sets each property to the field or property of the same name on the script type; names
        /// the script does not declare, or values of another type, are skipped.
        /// </summary>
        public void Inject(ScriptPropertyCollection properties)
        {
            foreach (var property in properties)
            {
                var field = Type.GetField(property.Key, Members);
                if (field != null && Fits(field.FieldType, property.Value))
                {
                    field.SetValue(field.IsStatic ? null : Instance, property.Value);
                    continue;
                }

                var member = Type.GetProperty(property.Key, Members);
                var setter = member?.GetSetMethod(true);
                if (setter != null && Fits(member.PropertyType, property.Value))
                {
                    member.SetValue(setter.IsStatic ? null : Instance, property.Value);
                }
            }
        }

        /// <summary>
        /// Calls the method with the given parameter types; out and ref values are written back to
        /// values. An exception of the script comes out wrapped in TargetInvocationException; with
        /// throwInConsole it is also written to the console (the script output) first.
        /// </summary>
        public object Invoke(string name, Type[] parameterTypes, object[] values, Type returnType, bool throwInConsole)
        {
            var method = Type.GetMethod(name, Members, null, parameterTypes, null);
            if (method == null)
            {
                throw new MissingMethodException(Type.FullName, name);
            }

            if (returnType != null && returnType != method.ReturnType)
            {
                throw new InvalidOperationException($"Method {name} returns {method.ReturnType}, not {returnType}.");
            }

            try
            {
                return method.Invoke(method.IsStatic ? null : Instance, values);
            }
            catch (TargetInvocationException e) when (throwInConsole)
            {
                Console.WriteLine(e.InnerException ?? e);
                throw;
            }
        }

        private static bool Fits(Type type, object value)
        {
            return value == null ? !type.IsValueType : type.IsInstanceOfType(value);
        }
    }
}
