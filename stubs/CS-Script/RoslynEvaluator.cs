// Stand-in for CS-Script (not served): compiles script text with Roslyn into an in-memory
// assembly, against the runtime's own assemblies and the ones referenced by the caller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace CSScriptLib;

public sealed class RoslynEvaluator : IEvaluator
{
    private readonly List<Assembly> referencedAssemblies = new();

    public bool DisableReferencingFromCode { get; set; }

    public IEvaluator Clone(bool copyRefAssemblies = true)
    {
        var clone = new RoslynEvaluator { DisableReferencingFromCode = DisableReferencingFromCode };
        if (copyRefAssemblies)
        {
            clone.referencedAssemblies.AddRange(referencedAssemblies);
        }
        return clone;
    }

    public IEvaluator ReferenceAssembly(Assembly assembly)
    {
        if (assembly != null && !referencedAssemblies.Contains(assembly))
        {
            referencedAssemblies.Add(assembly);
        }
        return this;
    }

    public T LoadCode<T>(string scriptText, params object[] args) where T : class
    {
        var assembly = CompileCode(scriptText);
        var scriptType = assembly.GetTypes()
            .FirstOrDefault(x => x.IsClass && x.IsPublic && !x.IsAbstract && typeof(T).IsAssignableFrom(x));
        if (scriptType == null)
        {
            throw new CompilerException($"Script defines no public class that implements {typeof(T)}");
        }
        return (T)Activator.CreateInstance(scriptType, args);
    }

    private Assembly CompileCode(string scriptText)
    {
        var syntaxTree = CSharpSyntaxTree.ParseText(scriptText, new CSharpParseOptions(LanguageVersion.Latest));
        var compilation = CSharpCompilation.Create(
            $"Script_{Guid.NewGuid():N}",
            new[] { syntaxTree },
            GetReferences(),
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));

        using var peStream = new MemoryStream();
        var result = compilation.Emit(peStream);
        if (!result.Success)
        {
            var errors = result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error).ToArray();
            throw new CompilerException(string.Join(Environment.NewLine, errors.Select(x => x.ToString())), errors);
        }

        peStream.Position = 0;
        return AssemblyLoadContext.Default.LoadFromStream(peStream);
    }

    private IEnumerable<MetadataReference> GetReferences()
    {
        // The runtime's own assemblies first, then those the caller referenced; assemblies
        // without a file (loaded from memory) cannot be referenced and are skipped.
        var platformAssemblies = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? string.Empty)
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);
        var callerAssemblies = referencedAssemblies
            .Where(x => !x.IsDynamic && !string.IsNullOrEmpty(x.Location))
            .Select(x => x.Location);
        return platformAssemblies
            .Concat(callerAssemblies)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Select(x => MetadataReference.CreateFromFile(x));
    }
}
