/*
 * Describes a compilable in-memory C# project: observable caches of source files keyed by
 * DocumentId, global usings, metadata and assembly references, and a list of assembly weavers. It
 * also carries parse options and naming, and compiles asynchronously to an assembly result. Empty
 * offers one shared ReplProject instance.
 */
using System.Reflection;
using DynamicData;
using LorraLia.Web.Repl.Scaffolding;
using LorraLia.Web.Repl.Shared;
using LorraLia.Web.Repl.Weavers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Repl;

public interface IReplProject : IDisposableReactiveObject
{
    public static readonly IReplProject Empty = new ReplProject();

    ParseOptions ParseOptions { get; }

    ISourceCache<CodeFile, DocumentId> Files { get; }

    ISourceCache<string, string> GlobalUsing { get; }

    ISourceCache<MetadataReference, MetadataReference> References { get; }

    ISourceCache<Assembly, string> AssemblyReferences { get; }

    ISourceList<IReplAssemblyWeaver> Weavers { get; }

    bool ReferenceFromCode { get; set; }

    ProjectId ProjectId { get; }

    string Name { get; set; }
    
    string DefaultNamespace { get; }

    Document GetDocument(DocumentId documentId);

    /// <summary>
    /// Files can be addressed by path or by an existing DocumentId; both overloads return the
    /// resulting CodeFile.
    /// </summary>
    CodeFile AddOrUpdate(string path, string content);

    CodeFile AddOrUpdate(DocumentId documentId, string content);

    Task<CompileToAssemblyResult> Compile();

    Task<CompileToAssemblyResult> Compile(CancellationToken cancellationToken);
}
