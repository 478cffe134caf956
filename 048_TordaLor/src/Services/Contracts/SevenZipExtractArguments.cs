using System.IO;

namespace TordaLor.Services;

/// <summary>
/// What to unpack and where; OverwriteAll replaces files already in the output directory.
/// </summary>
public sealed record SevenZipExtractArguments(FileInfo Archive, DirectoryInfo OutputDirectory)
{
    public bool OverwriteAll { get; init; }
}
