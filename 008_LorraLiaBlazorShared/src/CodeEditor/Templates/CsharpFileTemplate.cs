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
        // Yields no files, so nothing is added to the project for this template.
        return [];
    }
}
