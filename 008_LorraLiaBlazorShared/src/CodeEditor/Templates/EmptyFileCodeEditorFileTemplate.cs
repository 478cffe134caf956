/*
 * Creates one empty file in a project, named from the override when given, otherwise from
 * BaseName.
 */
using System.Collections.Generic;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

/// <summary>
/// Not sealed, so other templates can derive from it.
/// </summary>
public record EmptyFileCodeEditorFileTemplate : CodeEditorFileTemplate
{
    public override string Name { get; init; }
    
    /// <summary>
    /// Uses txt when the extension is null, so Name Notes with no suffix and no extension gives
    /// Notes.txt.
    /// </summary>
    public override string BaseName => $"{Name}{NameSuffix}.{FileType.GetExtension() ?? "txt"}";

    public override CodeFileType FileType { get; init; }
    
    public override IEnumerable<CodeFile> Generate(Project project, string baseNameOverride = null)
    {
        // One empty file under the first free name derived from the base name.
        return [project.CreateCodeFile(project.GetCodeFileName(baseNameOverride ?? BaseName), string.Empty)];
    }
}
