/*
 * Template whose base name is Name plus the file type's extension.
 */
using System.Collections.Generic;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record CssFileTemplate : CodeEditorFileTemplate
{
    public override string Name { get; init; }

    public override CodeFileType FileType { get; init; }
    
    /// <summary>
    /// NameSuffix is not part of this name.
    /// </summary>
    public override string BaseName => $"{Name}.{FileType.GetExtension()}";

    public override IEnumerable<CodeFile> Generate(Project project, string baseNameOverride = default)
    {
        // Returns an empty sequence for every project and override, so this template never
        // produces a file.
        return [];
    }
}
