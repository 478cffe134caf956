/*
 * Storage backends for binary resources addressed by Uri. A backend saves an in-memory ref or
 * streamed content and returns its Uri, loads or streams it back by Uri, and reports which Uris
 * and refs it handles. The local variant adds its directory, path resolution and copying out. The
 * registrator returns a disposable per storage, and the repository exposes the known storages as
 * an observable list.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DynamicData;

namespace LorraLia.FileNexus.Services;

public interface IResourceRefStorage
{
    Task<Uri> Save(TordaLor.Modularity.BinaryResourceRef resourceRef);
    Task<Uri> OpenWrite(Stream content, TordaLor.Modularity.BinaryResourceRef metadata, System.Threading.CancellationToken ct = default);
    Task<TordaLor.Modularity.BinaryResourceRef> Load(Uri resourceUri);
    Task<ResourceStreamHandle> OpenRead(Uri resourceUri, System.Threading.CancellationToken ct = default);
    bool IsSupported(Uri resourceUri);
    bool IsSupported(TordaLor.Modularity.BinaryResourceRef resourceRef);
}

public interface ILocalResourceRefStorage : IResourceRefStorage
{
    DirectoryInfo StorageDirectory { get; }
    FileInfo ResolveFilePath(Uri resourceUri);
    /// <summary>
    /// Copies the stored file for a Uri into the given directory.
    /// </summary>
    Task Copy(Uri resourceUri, DirectoryInfo appDirectory);
}

public interface IResourceRefStorageRegistrator
{
    /// <summary>
    /// Disposing the result is expected to undo the registration.
    /// </summary>
    IDisposable RegisterStorage(IResourceRefStorage storage);
}

public interface IResourceRefStorageRepository
{
    IObservableList<IResourceRefStorage> KnownStorages { get; }
}
