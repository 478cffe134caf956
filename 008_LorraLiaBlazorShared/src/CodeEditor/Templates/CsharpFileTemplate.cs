using System.Collections.Generic;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record CsharpFileTemplate : CodeEditorFileTemplate
{
    public override string Name { get; init; }
    
    public override CodeFileType FileType { get; init; }
    
    /// <summary>
    /// Name, then NameSuffix, then the extension; Name "Foo", suffix "Bar" gives
    /// "FooBar.&lt;ext&gt;".
    /// </summary>
    public override string BaseName => $"{Name}{NameSuffix}.{FileType.GetExtension()}";

    public override IEnumerable<CodeFile> Generate(Project project, string baseNameOverride = null)
    {
        // One C# file under the first free name derived from the base name, holding a class of that name.
        var fileName = project.GetCodeFileName(baseNameOverride ?? BaseName);
        var className = System.IO.Path.GetFileNameWithoutExtension(fileName);
        return [project.CreateCodeFile(fileName, $"public class {className}\n{{\n}}\n")];
    }
}
