/*
 * Compiles a generator C# script together with any extra configured source files, then runs one of
 * its public static Main overloads. GetArgs turns the "name=value" argument settings into a
 * dictionary. GetSources reads the generator file and then each extra source, using one network
 * credential for all of them. Execute binds argument values to Main parameters by name and invokes
 * the overload that binds the most parameters. Errors thrown inside the script surface as their
 * own exception rather than as a reflection wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Tools.Helpers;
using Tools.Scripting;
using ValUE.Business;
using Privito.Common;

namespace CydaLio
{
    public class CodeGenFeature : Feature
    {
        #region Properties

        public string GeneratorPath { get; }

        public string UserName { get; }

        public string Password { get; }

        #endregion

        public CodeGenFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            // The generator path is the first source read, and it is also handed to the script
            // context as its main file path.
            GeneratorPath = parameters.GetFilename(ParameterId.Filename);
            UserName = CydaLioSettings.Current.UserName;
            Password = CydaLioSettings.Current.Password;
        }

        #region Overrides

        public override void Execute()
        {
            var args = GetArgs();

            // One credential serves both the file reads and any Main parameter of type
            // NetworkCredential.
            var credential = new NetworkCredential(UserName, Password);

            var sources = GetSources(credential);

            var compiler = App.CreateCSharpScriptCompiler();
            var context =
                new ScriptContext().WithHostPortChipForm(null, null, null, null).WithMainFilePath(GeneratorPath);
			var script = compiler.Compile(sources.ToArray(), context);

            var candidates = new List<(MethodInfo Method, List<object> Values)>();
            foreach (var method in script.Type.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                if (method.Name != "Main")
                {
                    continue;
                }

                var mainParameters = method.GetParameters();
                // Each Main overload gets its own values, kept with it as a candidate.
                var parameters = new List<object>();
                // A parameter with no matching argument, no default value and a type other than
                // NetworkCredential adds nothing, so the value count falls short and the overload
                // is rejected below.
                foreach (var parameter in mainParameters)
                {
                    if(args.ContainsKey(parameter.Name))
                    {
                        var parsed = Converter.Convert(args[parameter.Name], parameter.ParameterType);
                        parameters.Add(parsed);
                    }
                    else if(parameter.IsOptional)
                    {
                        parameters.Add(parameter.DefaultValue);
                    }
                    else if (parameter.ParameterType == typeof(NetworkCredential))
                    {
                        parameters.Add(credential);
                    }
                }

                // With no arguments, only a parameterless Main qualifies; with arguments, every
                // parameter must be bound. Example: args {count=5} and Main(int count,
                // NetworkCredential c) yield [5, credential], two of two, so it qualifies. A
                // parameterless Main never qualifies once any argument is given, and arguments
                // that name no parameter are ignored.
                if ((args.Count == 0 && mainParameters.Length == 0) || (args.Count > 0 && mainParameters.Length != 0 && mainParameters.Length == parameters.Count))
                {
                    candidates.Add((method, parameters));
                }
            }

            // The overload with the most parameters wins. With no candidates, the default tuple
            // has a null Method, which is checked next.
            var mainMethod = candidates.OrderByDescending(x => x.Method.GetParameters().Count()).FirstOrDefault();
            if (mainMethod.Method == null)
            {
                throw new Exception("Could not find public static Main method matching provided --args option.");
            }

            try
            {
                // Parameter types are passed so the call lands on the chosen overload and not on
                // another Main.
                script.InvokeAction(
                    "Main", 
                    mainMethod.Method.GetParameters().Select(x => x.ParameterType).ToArray(),
                    mainMethod.Values.ToArray(),
                    true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Rethrowing the inner exception reports the script's own failure instead of the
                // reflection wrapper.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Splits each "name=value" on the first '=', so the value may itself contain '='. Name and
        /// value are trimmed, and a repeated name keeps its last value.
        /// </summary>
        private Dictionary<string,string> GetArgs()
        {
            var args = new Dictionary<string, string>();
            foreach (var arg in CydaLioSettings.Current.Args)
            {
                var nameValueSeparatorIndex = arg.IndexOf('=');
                if (nameValueSeparatorIndex < 0)
                {
                    // One malformed entry stops the whole run before any source is read or
                    // compiled.
                    throw new Exception($"Invalid argument \"{arg}\". Expected format: \"name=value\".");
                }

                var name = arg.Substring(0, nameValueSeparatorIndex).Trim();
                var value = arg.Substring(nameValueSeparatorIndex + 1, arg.Length - nameValueSeparatorIndex - 1).Trim();

                args[name] = value;
            }

            return args;
        }

        private List<string> GetSources(NetworkCredential credential)
        {
            var sources = new List<string>();

            // The generator text is always element 0, and the extra sources follow in settings
            // order.
            var script = FileProvider.Read(GeneratorPath, credential);
            sources.Add(script);

            foreach (var source in CydaLioSettings.Current.Sources)
            {
                var s = FileProvider.Read(source, credential);

                sources.Add(s);
            }

            return sources;
        }

        #endregion
    }
}
