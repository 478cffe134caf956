/*
 * Extension methods that build up a REPL project fluently by adding source files, metadata
 * references and global usings, then compile it and load the result. Compilation goes through
 * CompileAssemblyBytes, which turns error diagnostics or empty output into exceptions. Either
 * CompileAssembly overload then loads those bytes, and CompileType creates one matching type.
 * AttachReferencesFilesToProject keeps a project's files in step with an observable list, copying
 * each file in as read-only under a Ref/ prefix.
 */
using System.Reflection;
using System.Runtime.Loader;
using DynamicData;
using LorraLia.Web.Repl.Services;
using LorraLia.Web.Repl.Shared;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Repl.Scaffolding;

public static class ReplProjectExtensions
{
    public static IReplProject AddCsharpFile(this IReplProject project, string code, string? path = null)
    {
        // Without a path, a name is generated from the GUID's 32 hex digits with the hyphens
        // stripped, prefixed by an underscore and ending in .cs, so unnamed calls do not collide.
        project.AddOrUpdate(path ?? $"_{Guid.NewGuid().ToString().Replace("-", string.Empty)}.cs", code);
        return project;
    }
    
    public static IReplProject AddReferences(this IReplProject project, params ReferenceDescriptor[] referenceDescriptors)
    {
        // Assemblies and namespaces are deduplicated separately, so two types from the same
        // assembly and namespace yield one reference and one import.
        var assemblies = referenceDescriptors.Select(x => x.Assembly)
            .Distinct()
            .ToArray();
        var namespaces = referenceDescriptors.Select(x => x.Namespace)
            .Distinct()
            .ToArray();
        return project
            .AddReferences(IMetadataReferencesCache.Instance.Resolve(assemblies).ToArray())
            .AddImports(namespaces);
    }
    
    public static IReplProject AddReferences(this IReplProject project, params Assembly[] assemblies)
    {
        return project.AddReferences(IMetadataReferencesCache.Instance.Resolve(assemblies).ToArray());
    }
    
    public static IReplProject AddTypes(this IReplProject project, params Type[] types)
    {
        // Each type becomes a descriptor through ReferenceDescriptor.FromType, so both its
        // assembly and its namespace are added.
        return project.AddReferences(types.Select(ReferenceDescriptor.FromType).ToArray());
    }
    
    public static IReplProject AddImports(this IReplProject project, params string[] namespaces)
    {
        project.GlobalUsing.AddOrUpdate(namespaces);
        return project;
    }
    
    public static IReplProject AddReferences(this IReplProject project, params MetadataReference[] references)
    {
        project.References.AddOrUpdate(references);
        return project;
    }

    /// <summary>
    /// Sets up the default imports and assemblies for web code. Imports go through AddImports,
    /// while resolved references go straight into the References collection.
    /// </summary>
    internal static IReplProject AddWebDefaults(this IReplProject project)
    {
        var namespaces = new[]
        {
            "System.ComponentModel.DataAnnotations",
            "System.Linq",
            "System",
            "System.Net.Http",
            "System.Net.Http.Json",
            "Microsoft.AspNetCore.Components.Forms",
            "Microsoft.AspNetCore.Components.Routing",
            "Microsoft.AspNetCore.Components.Web",
            "Microsoft.JSInterop",
        };
        
        var assemblies = new[]
        {
            typeof(Array).Assembly,
            typeof(Console).Assembly,
            typeof(Uri).Assembly,
            typeof(System.Xml.Linq.XContainer).Assembly,
            typeof(System.Runtime.AssemblyTargetedPatchBandAttribute).Assembly,
            typeof(Microsoft.AspNetCore.Components.Routing.NavLink).Assembly,
            typeof(IQueryable).Assembly,
            typeof(System.Net.Http.Json.HttpClientJsonExtensions).Assembly,
            typeof(System.Net.Http.HttpClient).Assembly,
            typeof(Microsoft.JSInterop.IJSRuntime).Assembly,
            typeof(System.ComponentModel.DataAnnotations.RequiredAttribute).Assembly,
        };

        var references = IMetadataReferencesCache.Instance.Resolve(assemblies);
        
        project.AddImports(namespaces);
        project.References.AddOrUpdate(references);
        return project;
    }
    
    /// <summary>
    /// Loads into the caller's AssemblyLoadContext, so the caller chooses the isolation. The stream
    /// is only needed during LoadFromStream and is disposed on return.
    /// </summary>
    public static async Task<Assembly> CompileAssembly(this IReplProject project, AssemblyLoadContext context)
    {
        var assemblyBytes = await project.CompileAssemblyBytes();
        using var codeStream = new MemoryStream(assemblyBytes);
        var assembly = context.LoadFromStream(codeStream);
        return assembly;
    }
    
    public static async Task<byte[]> CompileAssemblyBytes(this IReplProject project)
    {
        var result = await project.Compile();
        // Any error-severity diagnostic aborts, while warnings alone let it proceed. All
        // diagnostics are dumped into the exception message.
        if (result.Diagnostics.Any(x => x.Severity == DiagnosticSeverity.Error))
        {
            throw new InvalidStateException($"Failed to compile code, diagnostics: {result.Diagnostics.DumpToString()}");
        }
        
        // Null or zero-length bytes also count as failure, so callers only ever receive a
        // non-empty array.
        if (result.AssemblyBytes is not { Length: > 0 })
        {
            throw new InvalidStateException("Failed to compile code, assembly is not prepared");
        }
        
        return result.AssemblyBytes;
    }
    
    public static async Task<Assembly> CompileAssembly(this IReplProject project)
    {
        var assemblyBytes = await project.CompileAssemblyBytes();
        // Assembly.Load puts the code into the default context; the overload that takes a context
        // keeps it separate.
        var assembly = Assembly.Load(assemblyBytes);
        return assembly;
    }

    public static async Task<T> CompileType<T>(this IReplProject project)
    {
        var assembly = await project.CompileAssembly();
        // Single throws unless exactly one type in the compiled assembly is assignable to T, so
        // code with none or with two implementations fails here.
        var assemblyType = assembly
            .GetTypes()
            .Single(x => x.IsAssignableTo(typeof(T)));

        // Activator.CreateInstance needs a public parameterless constructor on the found type.
        var instance = (T)Activator.CreateInstance(assemblyType)!;
        return instance;
    }

    /// <summary>
    /// Mirrors referencedFiles into project.Files until the returned disposable is disposed.
    /// Disposing stops further updates but leaves the copied files in the project.
    /// </summary>
    public static IDisposable AttachReferencesFilesToProject(this IReplProject project, IObservableList<CodeFile> referencedFiles)
    {
        var subscription = new System.Reactive.Disposables.CompositeDisposable();
        // Maps each source DocumentId to the id of its copy in this project, so later replace and
        // remove changes can find that copy.
        var referencesMapping = new Dictionary<DocumentId, DocumentId>();
        referencedFiles.Connect()
            .ForEachItemChange(change =>
            {
                switch (change.Reason)
                {
                    case DynamicData.ListChangeReason.Replace:
                        // When a replace brings in a file with a different DocumentId, the old
                        // copy is removed before the new one is added through the add case.
                        if (change.Previous.HasValue && change.Previous.Value.DocumentId != change.Current.DocumentId && referencesMapping.Remove(change.Previous.Value.DocumentId, out var replacedFileKey))
                        {
                            project.Files.RemoveKey(replacedFileKey);
                        }
                        goto case DynamicData.ListChangeReason.Add;
                    case DynamicData.ListChangeReason.Add:
                    case DynamicData.ListChangeReason.AddRange:
                    case DynamicData.ListChangeReason.Refresh:
                        // The copy's id comes from the mapping helper, with a fresh DocumentId in
                        // this project as the factory. It is then written back to the mapping so
                        // that remove changes can locate it.
                        var movedFileId = referencesMapping.AddOrUpdate(change.Current.DocumentId, () => DocumentId.CreateNewId(project.ProjectId));
                        var movedFile = change.Current with
                        {
                            IsReadOnly = true,
                            DocumentId = movedFileId,
                            FullPath = Path.Combine("Ref/" + change.Current.FullPath),
                            Content = change.Current.Content,
                        };
                        referencesMapping[change.Current.DocumentId] = movedFileId;
                        project.Files.AddOrUpdate(movedFile);
                        break;
                    // Project files are keyed rather than ordered, so a move needs no change.
                    case DynamicData.ListChangeReason.Moved:
                        break;
                    case DynamicData.ListChangeReason.Remove:
                    case DynamicData.ListChangeReason.RemoveRange:
                    case DynamicData.ListChangeReason.Clear:
                        // The dictionary indexer throws KeyNotFoundException for a source id that
                        // was never added.
                        var movedFileKey = referencesMapping[change.Current.DocumentId];
                        project.Files.RemoveKey(movedFileKey);
                        break;
                    // Any other reason throws inside the subscription.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(change), change.Reason, $"Unsupported change, reason: {change.Reason}, change: {change}");
                }
            })
            .Subscribe()
            .AddTo(subscription);
        return subscription;
    }
}
