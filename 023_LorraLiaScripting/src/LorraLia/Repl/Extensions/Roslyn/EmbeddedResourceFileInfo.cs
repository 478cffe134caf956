using System;
using System.IO;
using Microsoft.Extensions.FileProviders;

namespace LorraLia.Repl.Extensions.Roslyn;

/// <summary>
/// A file over an embedded resource stream; a null stream is a file that does not exist.
/// </summary>
public sealed class EmbeddedResourceFileInfo : IFileInfo
{
    private readonly Stream stream;

    public EmbeddedResourceFileInfo(string name, Stream stream)
    {
        Name = name;
        this.stream = stream;
    }

    public bool Exists => stream != null;

    public long Length => stream?.Length ?? -1;

    public string PhysicalPath => null;

    public string Name { get; init; }

    public DateTimeOffset LastModified { get; } = DateTimeOffset.Now;

    public bool IsDirectory => false;

    public Stream CreateReadStream()
    {
        return stream ?? throw new FileNotFoundException($"Resource {Name} does not exist");
    }
}
