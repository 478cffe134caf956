/*
 * Selects files in a directory whose names end with a table-stored suffix and whose assembly
 * version meets a minimum. Versions come from an attribute-based reader, with a fallback reader
 * used when it yields null, all run through Utility.Retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Core
{
    internal static partial class PackageFileFinder
    {
        public static List<string> ListMatchingFiles(string directory, int minimumVersion = 1)
        {
            var directoryInfo = new DirectoryInfo(directory);
            // Only the directory's top level is searched. An unreadable version becomes -1, so
            // with the default minimum of 1 such files are dropped.
            return directoryInfo.EnumerateFiles()
                .Where(MatchesPackageName)
                .Select(x => x.FullName)
                .Where(x => (ReadAssemblyVersion(x) ?? -1) >= minimumVersion)
                .ToList();
        }

        public static int? ReadAssemblyVersion(string filePath)
        {
            // A missing file yields null instead of an exception.
            if (!File.Exists(filePath))
            {
                return null;
            }

            var fullPath = Path.GetFullPath(filePath);
            return Utility.Retry<int?>(() => ReadVersionFromAttributes(fullPath) ?? ReadVersionFallback(fullPath), 2);
        }

        private static bool MatchesPackageName(FileInfo file)
        {
            return file.Name.EndsWith(StringTable.GetString(2740), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsVersionAttribute(CustomAttribute attribute)
        {
            // Compared by full name because a Cecil attribute type is a metadata reference, not a
            // runtime Type.
            if (attribute.AttributeType.FullName != typeof(AssemblyMetadataAttribute).FullName)
            {
                return false;
            }

            // The count check guards the index into the first argument below.
            if (attribute.ConstructorArguments.Count != 2)
            {
                return false;
            }

            var key = attribute.ConstructorArguments[0];
            return key.Value.ToString() == StringTable.GetString(2751);
        }
    }
}
