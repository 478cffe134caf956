/*
 * Base record for templates that generate code files into a Roslyn Project.
 */
using System.Collections.Generic;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public abstract record CodeEditorFileTemplate
{
    public abstract string Name { get; init; }
    
    public abstract CodeFileType FileType { get; init; }

    /// <summary>
    /// Virtual rather than abstract, so it may stay unset; a null suffix adds nothing inside an
    /// interpolated name.
    /// </summary>
    public virtual string NameSuffix { get; init; }

    public abstract IEnumerable<CodeFile> Generate(Project project, string baseNameOverride = default);
    
    public abstract string BaseName { get; }
}
