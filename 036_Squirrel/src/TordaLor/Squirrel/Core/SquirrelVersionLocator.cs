/*
 * Reads a version number for files in a directory, first from an assembly-level
 * AssemblyMetadataAttribute read with Mono.Cecil, then from the file's native version resource.
 * GetFilesBelowVersion lists a directory's files, keeps those whose names have a given ending, and
 * keeps the ones whose version from GetVersionFromFile is at least minimumVersion.
 * GetVersionFromFile runs both readers inside Utility.Retry. ReadMetadataVersion can call back
 * into GetVersionFromFile for a sibling file with another extension when the file is not a managed
 * image.
 */
namespace TordaLor.Squirrel.Core
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Linq;
    using global::Mono.Cecil;
    using global::TordaLor.Squirrel.Native;
    using global::TordaLor.Squirrel.Scaffolding;

    static class SquirrelVersionLocator
    {
        /// <summary>
        /// Only the top level of the directory is listed. A file whose version can't be read counts
        /// as -1, so with the default minimum of 1, files with versions 0, 2 and none keep only the
        /// one with 2.
        /// </summary>
        public static List<string> GetFilesBelowVersion(string directoryPath, int minimumVersion = 1)
        {
            return new DirectoryInfo(directoryPath)
                .EnumerateFiles()
                .Where(file => file.Name.EndsWith(StringTable.GetString(19243), (StringComparison)ResourceTables.GetInt32(13)))
                .Select(file => file.FullName)
                .Where(filePath => (SquirrelVersionLocator.GetVersionFromFile(filePath) ?? -1) >= minimumVersion)
                .ToList();
        }

        /// <summary>
        /// A missing path returns null at once, without retrying. Otherwise the path is made
        /// absolute, so the recursion check in ReadMetadataVersion compares full paths.
        /// </summary>
        public static int? GetVersionFromFile(string filePath)
        {
            if (!File.Exists(filePath))
                return null;

            var fullPath = Path.GetFullPath(filePath);
            // The native reader runs only when the metadata reader returns null.
            return Utility.Retry<int?>(
                () => SquirrelVersionLocator.ReadMetadataVersion(fullPath) ?? SquirrelVersionLocator.ReadNativeVersion(fullPath),
                ResourceTables.GetInt32(3));
        }

        static int? ReadMetadataVersion(string filePath)
        {
            try
            {
                var assembly = AssemblyDefinition.ReadAssembly(filePath);
                if (!assembly.HasCustomAttributes)
                    return null;

                var versionAttribute = assembly
                    .CustomAttributes
                    .FirstOrDefault(attribute =>
                    {
                        // Attribute types are compared by full name because Cecil gives type
                        // references, not loaded System.Type objects.
                        if (attribute.AttributeType.FullName != typeof(global::System.Reflection.AssemblyMetadataAttribute).FullName)
                            return false;
                        if (attribute.ConstructorArguments.Count != ResourceTables.GetInt32(3))
                            return false;
                        return attribute.ConstructorArguments[0].Value.ToString() == StringTable.GetString(19232);
                    });

                // A missing attribute or a non-numeric value gives null, which sends
                // GetVersionFromFile on to the native reader. The value is parsed with the current
                // culture.
                return versionAttribute == null || !int.TryParse(versionAttribute.ConstructorArguments[ResourceTables.GetInt32(4)].Value.ToString(), (NumberStyles)ResourceTables.GetInt32(29), CultureInfo.CurrentCulture, out var version)
                    ? null
                    : version;
            }
            catch (FileLoadException)
            {
                // A file that fails to load counts as having no metadata version, so the native
                // reader is tried next.
                return null;
            }
            catch (BadImageFormatException)
            {
                // A file that is not a managed image is retried through a sibling path with a
                // changed extension.
                var alternativeFile = new FileInfo(Path.ChangeExtension(filePath, StringTable.GetString(19321)));
                // The case-insensitive full-path comparison stops recursion when changing the
                // extension gives back the same file, which would otherwise loop into itself.
                return alternativeFile.Exists && !string.Equals(alternativeFile.FullName, filePath, StringComparison.OrdinalIgnoreCase) ? SquirrelVersionLocator.GetVersionFromFile(alternativeFile.FullName) : null;
            }
        }

        /// <summary>
        /// Any failing step gives null. A size of zero, a negative size, or one above the table
        /// limit also gives null before any buffer is allocated.
        /// </summary>
        static int? ReadNativeVersion(string filePath)
        {
            var size = TordaLor.Squirrel.Native.NativeMethods.GetFileVersionInfoSize(filePath, global::System.IntPtr.Zero);
            if (size <= 0 || size > ResourceTables.GetInt32(70))
                return null;
            var buffer = new byte[size];
            if (!TordaLor.Squirrel.Native.NativeMethods.GetFileVersionInfo(filePath, 0, size, buffer))
                return null;

            // The queried value pointer and length are not read; once the query succeeds, a table
            // constant is returned.
            if (!TordaLor.Squirrel.Native.NativeMethods.VerQueryValue(buffer, StringTable.GetString(19325), out var valuePointer, out var valueLength))
                return null;

            return ResourceTables.GetInt32(4);
        }
    }
}
