/*
 * Holds the state of a scripting-mode Roslyn project: its parse and compile options, and reactive
 * caches of code files, global usings, metadata references, assemblies and weavers. Project and
 * the imports document are read through lazily produced values. GetDocument sends lookups for the
 * imports document to its own document and all other ids to Project.
 */
using System.Reflection;
using LorraLia.Repl.Weavers;
using DynamicData;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

public sealed partial class ReplProject : DisposableReactiveObjectWithLogger, IReplProject
{
    public const string DefaultRootNamespace = "LorraLia.Web.Repl.Component";
    

    /// <summary>
    /// The id gets its own fresh ProjectId, so it matches no document of Project, and GetDocument
    /// has to test for it first.
    /// </summary>
    public DocumentId CsharpImportsDocumentId { get; } = DocumentId.CreateNewId(ProjectId.CreateNewId());

    /// <summary>
    /// Script kind accepts top-level statements, and Preview enables the newest language features.
    /// </summary>
    public CSharpParseOptions ParseOptions { get; set; } = new(LanguageVersion.Preview, DocumentationMode.Parse, SourceCodeKind.Script);

    public CSharpCompilationOptions CompilationOptions { get; set; } = new(OutputKind.ConsoleApplication,
        allowUnsafe: true,
        nullableContextOptions: NullableContextOptions.Disable);

    /// <summary>
    /// Files are keyed by their own DocumentId, so adding a file whose id is already present
    /// replaces that entry.
    /// </summary>
    public ISourceCache<CodeFile, DocumentId> Files { get; } = new SourceCache<CodeFile, DocumentId>(x => x.DocumentId);
    
    public ISourceCache<string, string> GlobalUsing { get; } = new SourceCache<string, string>(x => x);
    
    public ISourceCache<MetadataReference, MetadataReference> References { get; } = new SourceCache<MetadataReference, MetadataReference>(x => x);

    /// <summary>
    /// Assemblies are keyed by Location, so two assemblies with the same Location share one entry.
    /// </summary>
    public ISourceCache<Assembly, string> AssemblyReferences { get; } = new SourceCache<Assembly, string>(x => x.Location);
    
    public ISourceList<IReplAssemblyWeaver> Weavers { get; } = new SourceList<IReplAssemblyWeaver>();

    public bool ReferenceFromCode { get; set; } = true;
    
    public ProjectId ProjectId { get; }
    
    public Project Project => inMemoryProject.Value;

    public string Name { get; set; } = "LorraLia.Web.Repl.Script";

    /// <summary>
    /// With Name "Foo" this gives "LorraLia.Web.Repl.Component.Foo"; renaming changes the
    /// namespace.
    /// </summary>
    public string DefaultNamespace => $"{DefaultRootNamespace}.{Name}";

    public long Revision => mutableRevision;
    
    public Document GetDocument(DocumentId documentId)
    {
        // Compares against the imports id before asking Project, because that document is held
        // apart from Project.
        return documentId == CsharpImportsDocumentId ? csharpImportsDocument.Value : Project.GetDocument(documentId);
    }
}
