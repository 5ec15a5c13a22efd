/*
 * Compiles small C# and Visual Basic scripts in memory and runs them through the script objects
 * the compilers return. The tests cover Main with arguments and its exit code, compile errors
 * carrying file and line, exceptions thrown by script code, and a plugin method invoked with
 * injected properties and an out argument. A MathExpression formula over named arguments is
 * checked last.
 */
using System;
using System.IO;
using System.Reflection;
using Tools.Helpers;
using Tools.Scripting;

namespace Tools.Tests
{
    public class ScriptingTests
    {
        private static string WriteTemp(string name, string content)
        {
            // A fresh GUID prefix in the temp folder keeps the name's ending, so runs never share
            // a file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void CSharpScriptFileRunsMainWithArgumentsAndReturnsItsExitCode()
        {
            var path = WriteTemp("run.vcs", @"using System;
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine(string.Join(""+"", args));
        return 40 + args.Length;
    }
}");
            // The C# path reads the file through FileProvider, with a context naming the main
            // file; host, port, chip and form are all null here.
            var context = new ScriptContext().WithHostPortChipForm(null, null, null, null).WithMainFilePath(path);

            var script = new CSharpScriptCompiler().Compile(new[] { FileProvider.Read(path, null, null) }, context);

            // Two arguments: 40 + 2 = 42.
            Assert.Equal(42, script.ExecuteMain(new[] { "a", "b" }));
        }

        [Fact]
        public void VisualBasicScriptFileRunsMainWithArgumentsAndReturnsItsExitCode()
        {
            var path = WriteTemp("run.vb", @"Module Program
    Function Main(args As String()) As Integer
        Console.WriteLine(String.Join(""+"", args))
        Return 40 + args.Length
    End Function
End Module");

            // The VB source goes in as plain text read from the file, with no FileProvider.
            var script = new VisualBasicScriptCompiler().Compile(new[] { File.ReadAllText(path) }, new ScriptContext().WithMainFilePath(path));

            // Three arguments: 40 + 3 = 43.
            Assert.Equal(43, script.ExecuteMain(new[] { "a", "b", "c" }));
        }

        [Fact]
        public void CompileErrorReportsFileAndLine()
        {
            var code = "public static class Program\n{\n    public static int Main() { return missing; }\n}";

            // The name missing is undefined on the third source line, so the message is expected
            // to hold the main file name with that line, gen.vcs(3,, and the C# error code CS0103.
            var error = Assert.Throws<Exception>(() => new CSharpScriptCompiler().Compile(new[] { code }, new ScriptContext().WithMainFilePath("gen.vcs")));

            Assert.Contains("gen.vcs(3,", error.Message);
            Assert.Contains("CS0103", error.Message);
        }

        [Fact]
        public void ScriptExceptionComesOutOfMainUnwrappedAndOutOfInvokeWrapped()
        {
            var script = new CSharpScriptCompiler().Compile(
                "public class Gen { public static void Main() { throw new System.InvalidOperationException(\"bad\"); } }");

            Assert.Equal("bad", Assert.Throws<InvalidOperationException>(() => script.ExecuteMain(new string[0])).Message);
            // Main lets the script's exception through as it is, while InvokeAction surfaces the
            // reflection wrapper with the original as its inner exception.
            Assert.IsType<InvalidOperationException>(Assert.Throws<TargetInvocationException>(() => script.InvokeAction("Main", Type.EmptyTypes, new object[0], false)).InnerException);
        }

        [Fact]
        public void PluginExecutionGetsInjectedPropertiesAndReturnsOutValues()
        {
            var compilation = new CSharpScriptCompiler().Compile2(new[] { @"
public class Plugin
{
    public static object Host;
    public object Port { get; set; }
    public string Describe(int n, out int twice) { twice = n * 2; return Host + ""/"" + Port; }
}" }, new ScriptContext());
            var script = compilation.CreateScript();
            var execution = script.CreateExecution();
            var properties = new ScriptPropertyCollection();
            properties.AddHost("host");
            properties.AddPort("port");
            properties.AddChip("chip"); // the script declares no Chip: skipped
            // Inject sets the Host field and the Port property that the script declares, so
            // Describe returns host/port.
            execution.Inject(properties);
            // Slot 0 is n = 21; slot 1 receives the out value after the call, 21 * 2 = 42.
            var values = new object[] { 21, null };

            var result = execution.Invoke("Describe", new[] { typeof(int), typeof(int).MakeByRefType() }, values, typeof(string), throwInConsole: false);

            Assert.Equal("host/port", result);
            Assert.Equal(42, values[1]);
            // Each script has its own copy of the assembly, so static state is not shared.
            Assert.NotSame(compilation.DefaultScript.Type.Assembly, script.Type.Assembly);
            Assert.Null(compilation.DefaultScript.Type.GetField("Host").GetValue(null));
        }

        [Fact]
        public void MathExpressionResolvesFormulaOverArgs()
        {
            var expression = new MathExpression("Sqrt(x) * 1000 / SamplingInterval");

            // Sqrt(16) = 4, 4 * 1000 = 4000, 4000 / 500 = 8.
            Assert.Equal(8.0, expression.Resolve(new MathExpressionArgs { x = 16, SamplingInterval = 500 }));
        }
    }
}
