using System.IO;

namespace TordaLor.Scaffolding;

public static class FileSystemInfoExtensions
{
    /// <summary>
    /// File at the given path relative to the directory; nothing is created.
    /// </summary>
    public static FileInfo GetFileInfo(this DirectoryInfo directory, string relativePath)
    {
        return new FileInfo(Path.Combine(directory.FullName, relativePath));
    }

    /// <summary>
    /// Subdirectory at the given path relative to the directory; nothing is created.
    /// </summary>
    public static DirectoryInfo GetSubdirectory(this DirectoryInfo directory, string relativePath)
    {
        return new DirectoryInfo(Path.Combine(directory.FullName, relativePath));
    }
}
