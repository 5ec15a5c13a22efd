using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Tools.Scripting
{
    public class Script
    {
        private readonly ScriptContext _context;

        internal Script(Type type, ScriptContext context)
        {
            Type = type;
            _context = context;
        }

        /// <summary>
        /// The script's main type (see ScriptCompilerBase.Compile2).
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// A new execution with the context's host, port, chip and form injected.
        /// </summary>
        public ScriptExecution CreateExecution()
        {
            var execution = new ScriptExecution(Type);
            execution.Inject(_context.Properties);
            return execution;
        }

        /// <summary>
        /// Runs Main() or Main(string[] args); an int result is returned as the exit code, any
        /// other result gives 0. An exception of the script is rethrown as it is.
        /// </summary>
        public int ExecuteMain(string[] args)
        {
            var main = Type.GetMethods(ScriptExecution.Members)
                .Where(x => x.Name == "Main")
                .FirstOrDefault(x => x.GetParameters().Length == 0 || (x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(string[])));
            if (main == null)
            {
                throw new MissingMethodException($"Script {Type.FullName} has no Main() or Main(string[]) method.");
            }

            var execution = CreateExecution();
            try
            {
                var result = main.Invoke(main.IsStatic ? null : execution.Instance, main.GetParameters().Length == 0 ? null : new object[] { args ?? new string[0] });
                return result is int code ? code : 0;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Calls a method on a new execution, ignoring its result; an exception of the script
        /// comes out wrapped in TargetInvocationException.
        /// </summary>
        public void InvokeAction(string name, Type[] types, object[] values, bool throwInConsole)
        {
            CreateExecution().Invoke(name, types, values, null, throwInConsole);
        }
    }
}
