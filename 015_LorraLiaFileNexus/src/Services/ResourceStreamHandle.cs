/*
 * Pairs an open stream with the resource ref it was opened for. Disposing the handle,
 * synchronously or asynchronously, disposes the stream, so whoever holds the handle owns the
 * stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TordaLor.Modularity;

namespace LorraLia.FileNexus.Services;

public sealed class ResourceStreamHandle : IAsyncDisposable, IDisposable
{
    public ResourceStreamHandle(Stream content, BinaryResourceRef resource)
    {
        Content = content;
        Resource = resource;
    }

    public Stream Content { get; }
    
    public BinaryResourceRef Resource { get; }
    
    public void Dispose()
    {
        Content.Dispose();
    }

    public ValueTask DisposeAsync()
    {
        return Content.DisposeAsync();
    }
}
