using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Modularity;

namespace LorraLia.FileNexus.Services;

/// <summary>
/// Registry of the storages that resource references can be loaded from and saved to; a reference is materialized
/// from the first registered storage that supports it. Only single references are materialized: the members that walk
/// containers, JSON or streams are not called by any part and are not supported.
/// </summary>
public sealed class BinaryResourceMaterializationService : IResourceRefStorageRegistrator, IResourceRefStorageRepository, IResourceRefMaterializationService
{
    private readonly SourceList<IResourceRefStorage> storages = new();

    public IObservableList<IResourceRefStorage> KnownStorages => storages;

    /// <summary>
    /// Registering a storage twice keeps one entry; disposing the result unregisters it.
    /// </summary>
    public IDisposable RegisterStorage(IResourceRefStorage storage)
    {
        ArgumentNullException.ThrowIfNull(storage);
        storages.Edit(list =>
        {
            if (!list.Contains(storage))
            {
                list.Add(storage);
            }
        });
        return Disposable.Create(() => UnregisterStorage(storage));
    }

    public void UnregisterStorage(IResourceRefStorage storage)
    {
        storages.Remove(storage);
    }

    /// <summary>
    /// A reference that holds its content, or names no resource, is returned as it is; otherwise its content is loaded
    /// from the first storage that supports it, keeping its name.
    /// </summary>
    public async Task<BinaryResourceRef> Materialize(BinaryResourceRef immaterial)
    {
        if (immaterial.Value != null || immaterial.Id == null)
        {
            return immaterial;
        }

        var storage = storages.Items.FirstOrDefault(x => x.IsSupported(immaterial))
                      ?? throw new NotSupportedException($"No registered storage supports the resource {immaterial.Id}");
        var loaded = await storage.Load(immaterial.Id);
        return loaded with { Name = immaterial.Name };
    }

    public bool IsSupported(BinaryResourceRef resource) => throw new NotSupportedException();

    public IEnumerable<BinaryResourceInfo> Enumerate<T>(T container) => throw new NotSupportedException();

    public Task ApplyTransform<T>(T container, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter) => throw new NotSupportedException();

    public Task ApplyMaterialization<T>(T container) => throw new NotSupportedException();

    public Task ApplyDematerialization<T>(T container) => throw new NotSupportedException();

    public Task<BinaryResourceRef> Transform(BinaryResourceRef resource, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter) => throw new NotSupportedException();

    public Task<T> Transform<T>(T container, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter) => throw new NotSupportedException();

    public IAsyncEnumerable<BinaryResourceRef> Transform(IEnumerable<BinaryResourceRef> resourceList, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter) => throw new NotSupportedException();

    public Task<T> Materialize<T>(T container) => throw new NotSupportedException();

    public IAsyncEnumerable<T> Materialize<T>(IEnumerable<T> containers) => throw new NotSupportedException();

    public Task<ResourceStreamHandle> OpenRead(BinaryResourceRef resource, CancellationToken ct = default) => throw new NotSupportedException();

    public Task<string> MaterializeJson(string containerJson) => throw new NotSupportedException();

    public Task<string> DematerializeJson(string containerJson) => throw new NotSupportedException();

    public Task<T> Dematerialize<T>(T container) => throw new NotSupportedException();

    public IAsyncEnumerable<T> Dematerialize<T>(IEnumerable<T> containers) => throw new NotSupportedException();

    public Task<BinaryResourceRef> Dematerialize(BinaryResourceRef resource) => throw new NotSupportedException();

    public Task<BinaryResourceRef> OpenWrite(Stream content, BinaryResourceRef metadata, CancellationToken ct = default) => throw new NotSupportedException();

    public Task<T> RemoveMetadata<T>(T container) => throw new NotSupportedException();

    public Task<BinaryResourceRef> RemoveMetadata(BinaryResourceRef resource) => throw new NotSupportedException();

    public IAsyncEnumerable<T> RemoveMetadata<T>(IEnumerable<T> containers) => throw new NotSupportedException();
}
