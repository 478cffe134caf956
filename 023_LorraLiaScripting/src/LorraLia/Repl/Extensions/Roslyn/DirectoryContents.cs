using System.Collections;
using System.Collections.Generic;
using Microsoft.Extensions.FileProviders;

namespace LorraLia.Repl.Extensions.Roslyn;

/// <summary>
/// The files of one directory, as a list given up front.
/// </summary>
public sealed class DirectoryContents : IDirectoryContents
{
    private readonly IReadOnlyList<IFileInfo> files;

    public DirectoryContents(IReadOnlyList<IFileInfo> files)
    {
        this.files = files;
    }

    public bool Exists => true;

    public IEnumerator<IFileInfo> GetEnumerator() => files.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
