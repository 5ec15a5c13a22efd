/*
 * Supplies the Visual Basic parts of ScriptCompilerBase. Sources are parsed at the latest language
 * version and compiled into a library whose files all see the default imports, so a script can use
 * List(Of T) or LINQ without Imports lines.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Tools.Scripting
{
    /// <summary>
    /// Compiles Visual Basic scripts (.vb files), with the namespaces a Visual Basic project
    /// imports by default.
    /// </summary>
    public class VisualBasicScriptCompiler : ScriptCompilerBase
    {
        /// <summary>
        /// Parsed once and shared by every compilation this class makes.
        /// </summary>
        private static readonly GlobalImport[] DefaultImports = GlobalImport.Parse(
            "Microsoft.VisualBasic", "System", "System.Collections", "System.Collections.Generic",
            "System.Diagnostics", "System.Linq", "System.Threading.Tasks").ToArray();

        protected override SyntaxTree ParseSyntaxTree(string code, string path)
        {
            return VisualBasicSyntaxTree.ParseText(ToSourceText(code), new VisualBasicParseOptions(LanguageVersion.Latest), path);
        }

        protected override Compilation CreateCompilation(string assemblyName, SyntaxTree[] trees, IEnumerable<MetadataReference> references)
        {
            return VisualBasicCompilation.Create(assemblyName, trees, references,
                new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, globalImports: DefaultImports));
        }
    }
}
