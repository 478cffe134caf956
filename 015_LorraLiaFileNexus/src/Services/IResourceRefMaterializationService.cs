/*
 * Contract for converting binary resource references held inside arbitrary containers. Its
 * operations check support, enumerate references with their property paths, and rewrite the
 * references that match a predicate through an async converter. Materialize and Dematerialize each
 * come in container, sequence, single-ref and JSON-string forms. It can also strip metadata, and
 * it streams content in or out through OpenRead and OpenWrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Modularity;

namespace LorraLia.FileNexus.Services;

public interface IResourceRefMaterializationService
{
    bool IsSupported(BinaryResourceRef resource);
    IEnumerable<BinaryResourceInfo> Enumerate<T>(T container);
    /// <summary>
    /// The condition selects which refs the converter replaces; this overload returns only a Task,
    /// unlike Transform&lt;T&gt;, which hands back the container.
    /// </summary>
    Task ApplyTransform<T>(T container, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter);
    Task ApplyMaterialization<T>(T container);
    Task ApplyDematerialization<T>(T container);
    Task<BinaryResourceRef> Transform(BinaryResourceRef resource, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter);
    Task<T> Transform<T>(T container, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter);
    /// <summary>
    /// The sequence form yields results asynchronously, one ref at a time.
    /// </summary>
    IAsyncEnumerable<BinaryResourceRef> Transform(IEnumerable<BinaryResourceRef> resourceList, Predicate<BinaryResourceRef> condition, Func<BinaryResourceRef, Task<BinaryResourceRef>> converter);
    Task<T> Materialize<T>(T container);
    IAsyncEnumerable<T> Materialize<T>(IEnumerable<T> containers);
    Task<BinaryResourceRef> Materialize(BinaryResourceRef immaterial);
    /// <summary>
    /// The returned handle disposes its Content stream when it is disposed, so the caller is
    /// responsible for disposing the handle.
    /// </summary>
    Task<ResourceStreamHandle> OpenRead(BinaryResourceRef resource, CancellationToken ct = default);
    
    /// <summary>
    /// Transform JSON string by materializing all resource refs.
    /// </summary>
    Task<string> MaterializeJson(string containerJson);
    
    /// <summary>
    /// Counterpart of MaterializeJson: it takes and returns the container as a JSON string.
    /// </summary>
    Task<string> DematerializeJson(string containerJson);
    Task<T> Dematerialize<T>(T container);
    IAsyncEnumerable<T> Dematerialize<T>(IEnumerable<T> containers);
    Task<BinaryResourceRef> Dematerialize(BinaryResourceRef resource);
    /// <summary>
    /// Takes content as a stream and a ref that serves only as metadata, and returns the resulting
    /// ref.
    /// </summary>
    Task<BinaryResourceRef> OpenWrite(Stream content, BinaryResourceRef metadata, CancellationToken ct = default);
    Task<T> RemoveMetadata<T>(T container);
    Task<BinaryResourceRef> RemoveMetadata(BinaryResourceRef resource);
    IAsyncEnumerable<T> RemoveMetadata<T>(IEnumerable<T> containers);
}
