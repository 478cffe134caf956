using System;
using System.IO;
using System.Reflection;

namespace TordaLor.Scaffolding;

public static class FileSystemExtensions
{
    /// <summary>
    /// Files of the directory matching the pattern; a directory that does not exist yields none.
    /// Subdirectories that cannot be read are skipped instead of failing the whole listing.
    /// </summary>
    public static FileInfo[] GetFilesSafe(this DirectoryInfo directory, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        directory.Refresh();
        if (!directory.Exists)
        {
            return Array.Empty<FileInfo>();
        }

        var options = new EnumerationOptions
        {
            IgnoreInaccessible = true,
            RecurseSubdirectories = searchOption == SearchOption.AllDirectories,
            AttributesToSkip = 0
        };
        return directory.GetFiles(searchPattern, options);
    }

    /// <summary>
    /// Copies the file by streaming its content into the destination file; with overwrite unset an
    /// existing destination fails the copy. Returns the destination file.
    /// </summary>
    public static FileInfo CopyToUsingStreams(this FileInfo source, string destFileName, bool overwrite = false, int bufferSize = 81920)
    {
        var mode = overwrite ? FileMode.Create : FileMode.CreateNew;
        using (var input = new FileStream(source.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize))
        using (var output = new FileStream(destFileName, mode, FileAccess.Write, FileShare.None, bufferSize))
        {
            input.CopyTo(output, bufferSize);
        }

        var destination = new FileInfo(destFileName);
        destination.LastWriteTimeUtc = source.LastWriteTimeUtc;
        return destination;
    }
}

public static class AssemblyNameExtensions
{
    /// <summary>
    /// True for assemblies emitted at run time (dynamic methods, serializers, proxies), whose names
    /// carry no version and no culture-neutral public identity of their own.
    /// </summary>
    public static bool IsCodeGenerated(this AssemblyName assemblyName)
    {
        var name = assemblyName?.Name;
        if (string.IsNullOrEmpty(name))
        {
            return true;
        }

        return name.StartsWith("Anonymously Hosted DynamicMethods Assembly", StringComparison.Ordinal)
               || name.StartsWith("RefEmit_", StringComparison.Ordinal)
               || name.EndsWith(".XmlSerializers", StringComparison.Ordinal)
               || name.StartsWith("DynamicProxyGenAssembly", StringComparison.Ordinal)
               || name.StartsWith("Microsoft.GeneratedCode", StringComparison.Ordinal);
    }
}
