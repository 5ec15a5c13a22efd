using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;

namespace Tools.Scripting
{
    /// <summary>
    /// Compiles script sources in memory into an assembly. Scripts may use every assembly of the
    /// runtime and every assembly the host process has loaded (Privito, ValUE, Tools ...).
    /// </summary>
    public abstract class ScriptCompilerBase
    {
        private static readonly ConcurrentDictionary<string, MetadataReference> _references = new ConcurrentDictionary<string, MetadataReference>();

        public Script Compile(string code)
        {
            return Compile(new[] { code }, new ScriptContext());
        }

        public Script Compile(string[] sources, ScriptContext context)
        {
            return Compile2(sources, context).DefaultScript;
        }

        /// <summary>
        /// The first source is the main file: it carries the context's main file path, and the
        /// script type is taken from it unless another source declares Main. Errors throw with
        /// one "file(line,column): error ID: text" line each.
        /// </summary>
        public ScriptCompilation Compile2(string[] sources, ScriptContext context)
        {
            var trees = sources.Select((source, i) => ParseSyntaxTree(source, i == 0 ? context.MainFilePath ?? "Script" : $"Source{i}")).ToArray();
            var compilation = CreateCompilation("Script" + Guid.NewGuid().ToString("N"), trees, GetReferences());

            using (var image = new MemoryStream())
            using (var pdb = new MemoryStream())
            {
                EmitResult result = compilation.Emit(image, pdb, options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb));
                if (!result.Success)
                {
                    var errors = result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error).Select(FormatDiagnostic);
                    throw new Exception("Script compilation failed:" + Environment.NewLine + string.Join(Environment.NewLine, errors));
                }

                return new ScriptCompilation(image.ToArray(), pdb.ToArray(), FindScriptTypeName(compilation, trees), context);
            }
        }

        public SyntaxTree ParseSyntaxTree(string code)
        {
            return ParseSyntaxTree(code, string.Empty);
        }

        protected abstract SyntaxTree ParseSyntaxTree(string code, string path);

        protected abstract Compilation CreateCompilation(string assemblyName, SyntaxTree[] trees, IEnumerable<MetadataReference> references);

        protected static Microsoft.CodeAnalysis.Text.SourceText ToSourceText(string code)
        {
            // An encoding is needed to emit debug information for the source.
            return Microsoft.CodeAnalysis.Text.SourceText.From(code, Encoding.UTF8);
        }

        private static string FormatDiagnostic(Diagnostic diagnostic)
        {
            var span = diagnostic.Location.GetLineSpan();
            return $"{span.Path}({span.StartLinePosition.Line + 1},{span.StartLinePosition.Character + 1}): error {diagnostic.Id}: {diagnostic.GetMessage()}";
        }

        /// <summary>
        /// The script type is the first type declaring Main, else the first type of the main file.
        /// </summary>
        private static string FindScriptTypeName(Compilation compilation, SyntaxTree[] trees)
        {
            var types = compilation.GetSymbolsWithName(_ => true, SymbolFilter.Type)
                .OfType<INamedTypeSymbol>()
                .Where(x => x.Locations.Any(l => l.IsInSource))
                .OrderBy(x => Array.IndexOf(trees, x.Locations[0].SourceTree))
                .ThenBy(x => x.Locations[0].SourceSpan.Start)
                .ToList();
            var type = types.FirstOrDefault(x => x.GetMembers("Main").Any(m => m is IMethodSymbol)) ?? types.FirstOrDefault();
            if (type == null)
            {
                throw new Exception("Script declares no type.");
            }

            return GetMetadataName(type);
        }

        private static string GetMetadataName(INamedTypeSymbol type)
        {
            if (type.ContainingType != null)
            {
                return GetMetadataName(type.ContainingType) + "+" + type.MetadataName;
            }

            var ns = type.ContainingNamespace;
            return ns == null || ns.IsGlobalNamespace ? type.MetadataName : ns.ToDisplayString() + "." + type.MetadataName;
        }

        /// <summary>
        /// Runtime assemblies plus the host's loaded ones; a loaded assembly wins over a runtime
        /// file of the same name.
        /// </summary>
        private static IEnumerable<MetadataReference> GetReferences()
        {
            var paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var platform = (AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string ?? string.Empty)
                .Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var path in platform)
            {
                paths[Path.GetFileNameWithoutExtension(path)] = path;
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                {
                    paths[assembly.GetName().Name] = assembly.Location;
                }
            }

            return paths.Values.Select(path => _references.GetOrAdd(path, x => MetadataReference.CreateFromFile(x))).ToArray();
        }
    }
}
