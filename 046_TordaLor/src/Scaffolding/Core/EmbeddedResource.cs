using System;
using System.IO;
using System.Linq;

namespace TordaLor.Scaffolding;

/// <summary>
/// Directory the program works in, fixed at start: the folder the program runs from, not the
/// process' current directory (which may change while it runs).
/// </summary>
public static class StaticWorkingDirectory
{
    public static DirectoryInfo Directory { get; } = new(AppContext.BaseDirectory);

    /// <summary>
    /// File with the given relative path inside the working directory; nothing is created.
    /// </summary>
    public static FileInfo File(string relativePath)
    {
        return new FileInfo(Path.Combine(Directory.FullName, relativePath));
    }
}

public static class EmbeddedResource
{
    /// <summary>
    /// Stream of the file embedded as a resource in one of the loaded assemblies: the resource
    /// named fileName, or whose name ends with "." + fileName. The caller disposes it. Fails when
    /// no assembly ships the file that the caller means to unpack into targetDirectory.
    /// </summary>
    public static Stream GetStreamFor(DirectoryInfo targetDirectory, string fileName)
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
        {
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(x => x == fileName || x.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
            if (resourceName != null)
            {
                return assembly.GetManifestResourceStream(resourceName);
            }
        }

        throw new FileNotFoundException($"No loaded assembly embeds {fileName} (to be written to {targetDirectory?.FullName})", fileName);
    }

    /// <summary>
    /// Writes the rest of the stream to the file, creating its directory; with overwrite unset an
    /// existing file is kept as it is. Returns the file.
    /// </summary>
    public static FileInfo WriteToFile(this Stream stream, FileInfo file, bool overwrite)
    {
        file.Refresh();
        if (file.Exists && !overwrite)
        {
            return file;
        }

        file.Directory!.MakeSureDirectoryExists();
        using (var output = new FileStream(file.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            stream.CopyTo(output);
        }

        file.Refresh();
        return file;
    }
}
