using System;
using System.Reactive.Disposables;
using DynamicData;

namespace LorraLia.FileNexus.Services;

/// <summary>
/// Registry of the storages that resource references can be loaded from and saved to.
/// </summary>
public sealed class BinaryResourceMaterializationService : IResourceRefStorageRegistrator, IResourceRefStorageRepository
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
}
