/*
 * Supplies the C# parts of ScriptCompilerBase: sources are parsed at the latest language version
 * and compiled into a library with unsafe code allowed.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Tools.Scripting
{
    /// <summary>
    /// Compiles C# scripts (.vcs files).
    /// </summary>
    public class CSharpScriptCompiler : ScriptCompilerBase
    {
        protected override SyntaxTree ParseSyntaxTree(string code, string path)
        {
            // The path becomes the file name in diagnostics and debug information, such as
            // "Script" or "Source1".
            return CSharpSyntaxTree.ParseText(ToSourceText(code), new CSharpParseOptions(LanguageVersion.Latest), path);
        }

        protected override Compilation CreateCompilation(string assemblyName, SyntaxTree[] trees, IEnumerable<MetadataReference> references)
        {
            return CSharpCompilation.Create(assemblyName, trees, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
        }
    }
}
