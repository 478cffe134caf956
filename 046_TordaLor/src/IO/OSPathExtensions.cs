using System.IO;

namespace TordaLor.IO;

public static class OSPathExtensions
{
    extension(OSPath path)
    {
        /// <summary>
        /// Last segment of the path (file name with its extension).
        /// </summary>
        public string BaseName => path.Name;

        /// <summary>
        /// A C# script file (.csx).
        /// </summary>
        public bool IsCsx => string.Equals(path.Extension, ".csx", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Generated files are named *.g.* (e.g. _Imports.g.cs).
    /// </summary>
    public static bool IsGeneratedFile(this OSPath path)
    {
        return (path.Name ?? string.Empty).Contains(".g.", StringComparison.OrdinalIgnoreCase);
    }
}
