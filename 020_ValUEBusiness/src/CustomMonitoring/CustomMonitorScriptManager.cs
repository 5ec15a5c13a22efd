using System;
using System.IO;
using System.Linq;
using Privito.Common;
using Tools.Scripting;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// Compiles the C# script of a custom monitor configuration and runs its readers (methods
    /// returning a value, with the arguments the configuration gives) and converters (methods of
    /// one double returning the converted double).
    /// </summary>
    public class CustomMonitorScriptManager
    {
        private readonly ScriptExecution _execution;

        public CustomMonitorScriptManager(CustomMonitorScriptInfo script, ScriptCompilerBase compiler = null)
        {
            if (script != null && script.FileExists)
            {
                var code = EncDec.ReadFile(script.Path);
                _execution = (compiler ?? new CSharpScriptCompiler()).Compile(new[] { code }, new ScriptContext().WithMainFilePath(script.Path)).CreateExecution();
            }
        }

        public bool HasScript => _execution != null;

        public double RunConverter(CustomMonitorHandlerInfo converter, double value)
        {
            return Run(converter, new object[] { value });
        }

        public double RunReader(CustomMonitorHandlerInfo reader)
        {
            return Run(reader, reader.Args.Select(x => x.Value).ToArray());
        }

        /// <summary>
        /// Runs a session handler (start, end, sampling start or end), which takes no arguments.
        /// </summary>
        public void RunHandler(CustomMonitorHandlerInfo handler)
        {
            if (_execution == null)
                throw new InvalidOperationException($"No script holds '{handler.Name}'.");

            _execution.Invoke(handler.Name, handler.ArgsTypes.ToArray(), new object[0], null, false);
        }

        private double Run(CustomMonitorHandlerInfo handler, object[] args)
        {
            if (_execution == null)
                throw new InvalidOperationException($"No script holds '{handler.Name}'.");

            var result = _execution.Invoke(handler.Name, handler.ArgsTypes.ToArray(), args, typeof(double), false);
            return Convert.ToDouble(result);
        }
    }
}
