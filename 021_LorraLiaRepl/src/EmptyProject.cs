/*
 * Supplies an IReplProject that holds no files, references, packages or weavers and can be neither
 * changed nor compiled. Its option, flag and name properties can be set, and each setter goes
 * through RaiseAndSetIfChanged so that changes can be observed. The collections are created empty,
 * and the editing, reference and compile methods throw instead of acting. ProjectId is fresh for
 * each instance, and Revision keeps its default value.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Scripting;
using DynamicData;
using LorraLia.Repl.Weavers;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

internal sealed class EmptyProject : DisposableReactiveObject, IReplProject
{
    /// <summary>
    /// Backing fields for the settable properties below; they stay null or false until a caller
    /// assigns them.
    /// </summary>
    private CSharpParseOptions parseOptions;
    private CSharpCompilationOptions compilationOptions;
    private bool referenceFromCode;
    private bool addNotifyPropertyChanged;

    /// <summary>
    /// A new id is created for each instance, so two EmptyProject objects do not share a ProjectId.
    /// </summary>
    public ProjectId ProjectId { get; } = ProjectId.CreateNewId();
    private string name = "Empty project";

    /// <summary>
    /// The setter passes the backing field by reference to RaiseAndSetIfChanged, the same call the
    /// weaver inserts into compiled property setters.
    /// </summary>
    public CSharpParseOptions ParseOptions { get => parseOptions; set => this.RaiseAndSetIfChanged(ref parseOptions, value); }

    public CSharpCompilationOptions CompilationOptions { get => compilationOptions; set => this.RaiseAndSetIfChanged(ref compilationOptions, value); }

    public bool ReferenceFromCode { get => referenceFromCode; set => this.RaiseAndSetIfChanged(ref referenceFromCode, value); }

    public bool AddNotifyPropertyChanged { get => addNotifyPropertyChanged; set => this.RaiseAndSetIfChanged(ref addNotifyPropertyChanged, value); }

    public string Name { get => name; set => this.RaiseAndSetIfChanged(ref name, value); }

    public string DefaultNamespace { get; } = "empty";

    /// <summary>
    /// Keyed by each CodeFile's DocumentId; no member of this class adds files, so the cache stays
    /// empty.
    /// </summary>
    public IObservableCache<CodeFile, DocumentId> Files { get; } = new SourceCacheEx<CodeFile, DocumentId>(x => x.DocumentId);

    /// <summary>
    /// The key selector returns the string itself, so any namespace could appear at most once.
    /// </summary>
    public IObservableCache<string, string> GlobalUsing { get; } = new SourceCacheEx<string, string>(x => x);

    /// <summary>
    /// These lists start empty, and no member of this class adds to them.
    /// </summary>
    public IObservableList<MetadataReference> References { get; } = new DynamicData.SourceList<MetadataReference>();

    public IObservableList<Assembly> AssemblyReferences { get; } = new DynamicData.SourceList<Assembly>();

    public IObservableList<CsharpPackageReference> PackageReferences { get; } = new DynamicData.SourceList<CsharpPackageReference>();

    public IObservableList<IReplAssemblyWeaver> Weavers { get; } = new DynamicData.SourceList<IReplAssemblyWeaver>();

    /// <summary>
    /// Has no setter or initializer, so it reads as zero for the life of the object.
    /// </summary>
    public long Revision { get; }

    /// <summary>
    /// No documents exist, so a lookup throws NotSupportedException rather than returning null.
    /// </summary>
    public Document GetDocument(DocumentId documentId)
    {
        throw new NotSupportedException();
    }
        
    public void AddWeaver(IReplAssemblyWeaver weaver)
    {
        throw new NotSupportedException();
    }

    public void AddGlobalUsing(params string[] @namespace)
    {
        throw new NotSupportedException();
    }

    public void AddUsing(string @namespace)
    {
        throw new NotSupportedException();
    }
            
    public void AddOrUpdate(params CodeFile[] codeFiles)
    {
        throw new NotSupportedException();
    }

    public void AddOrUpdate(CodeFile codeFile)
    {
        throw new NotSupportedException();
    }

    public void AddOrUpdate(MetadataReference reference)
    {
        throw new NotSupportedException();
    }
            
    public void AddOrUpdate(params MetadataReference[] references)
    {
        throw new NotSupportedException();
    }

    public void AddOrUpdate(params Assembly[] assemblies)
    {
        throw new NotImplementedException();
    }

    public CodeFile AddOrUpdate(string path, string content)
    {
        throw new NotSupportedException();
    }
            
    public CodeFile AddOrUpdate(DocumentId documentId, string content)
    {
        throw new NotSupportedException();
    }
            
    public void AddPackageReferences(params CsharpPackageReference[] packages)
    {
        throw new NotSupportedException();
    }

    public void RemovePackageReferences(params CsharpPackageReference[] packages)
    {
        throw new NotSupportedException();
    }

    public bool Remove(DocumentId documentId)
    {
        throw new NotSupportedException();
    }

    public bool Remove(CodeFile codeFile)
    {
        throw new NotSupportedException();
    }

    public void Remove(params CodeFile[] codeFiles)
    {
        throw new NotSupportedException();
    }
            
    public void EditFilesDiff(params CodeFile[] codeFiles)
    {
        throw new NotSupportedException();
    }

    public void AddReference(Assembly assembly)
    {
        throw new NotSupportedException();
    }

    public void AddAssemblies(params Assembly[] assemblies)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Both Compile overloads throw synchronously, before any Task is returned, so callers get the
    /// exception at the call site rather than when awaiting.
    /// </summary>
    public Task<CompileToAssemblyResult> Compile()
    {
        throw new NotSupportedException();
    }

    public Task<CompileToAssemblyResult> Compile(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

}
