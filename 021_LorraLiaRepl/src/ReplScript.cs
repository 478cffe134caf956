/*
 * Holds one script's place in a Roslyn workspace: the ids of its document, a separate packages
 * document, its project and any extra projects, along with assembly weavers and the loaded
 * projects.
 */
using System.Collections.Generic;
using LorraLia.Repl.Weavers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

public sealed class ReplScript<T> : DisposableReactiveObjectWithLogger
{
    public DocumentId DocumentId { get; }

    public DocumentId PackagesDocumentId { get; }
    
    public ProjectId ProjectId { get; }

    public IReadOnlyList<ProjectId> AdditionalProjectIds { get; }
    
    public ReactiveWorkspace Workspace { get; }

    public Document Document { get; }

    public IReadOnlyList<IReplAssemblyWeaver> Weavers { get; }
    /// <summary>
    /// Unlike the members above, source text, metadata references and imports have setters, so they
    /// can be replaced after construction.
    /// </summary>
    public SourceText SourceCode { get; set; }
    public IReadOnlyList<Project> Projects { get; }
    public IReadOnlyList<MetadataReference> MetadataReferences { get; set; }
    public IReadOnlyList<string> Imports { get; set; }
}
