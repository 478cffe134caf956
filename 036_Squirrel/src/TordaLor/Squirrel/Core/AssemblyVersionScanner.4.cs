/*
 * Lists and reads version numbers of files, with every numeric constant taken from ResourceTables
 * and every string from StringTable. FindAssembliesBelowVersion scans one directory, keeps files
 * whose names end in a table-supplied suffix, and reads each through ReadAssemblyVersion.
 * ReadAssemblyVersion runs the metadata lookup and then the version-resource lookup inside
 * Utility.Retry.
 */
using TordaLor.Squirrel.Scaffolding;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Squirrel.Native;

using Mono.Cecil;

namespace TordaLor.Squirrel.Core
{
    // Extracts an app version number from a given executable file.
    // It will try to find the version using two methods:
    // 1. Inspect an assembly level [AssemblyMetadata] attribute using Mono.Cecil.
    // 2. If that fails, inspect the native version resource of the file.
    internal static class AssemblyVersionScanner
    {
        public static List<string> FindAssembliesBelowVersion(string directory, int minimumVersion = 1)
        {
            // EnumerateFiles without a search option lists only the top level of the directory.
            // Subfolders are not scanned.
            var directoryInfo = new DirectoryInfo(directory);
            return directoryInfo.EnumerateFiles()
                .Where(file => file.Name.EndsWith(StringTable.GetString(224), (StringComparison) ResourceTables.GetInt32(13)))
                .Select(file => file.FullName)
                .Where(path =>
                {
                    var version = ReadAssemblyVersion(path);
                    // A null version becomes -1, so an unreadable file counts as below any minimum
                    // of 0 or more. For example, with the default minimum of 1, null gives -1 < 1,
                    // which yields 1. That 1/0 flag is then compared with the table value.
                    return ((version ?? -1) < minimumVersion ? 1 : 0) == ResourceTables.GetInt32(0);
                })
                .ToList();
        }

        // returns the version number or null if file was not found or it could
        // not extract version using any known method.
        public static int? ReadAssemblyVersion(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            // Resolved once outside the lambda, so every retry attempt reads the same absolute
            // path.
            var arg = Path.GetFullPath(path);
            // Because of ??, the version resource is read only when the metadata lookup yields
            // null.
            return Utility.Retry(() => ReadFromMetadata(arg) ?? ReadFromVersionResource(arg), ResourceTables.GetInt32(3));
        }

        private static int? ReadFromMetadata(string path)
        {
            // Only FileLoadException and BadImageFormatException are turned into null. Any other
            // exception leaves this method.
            try
            {
                var definition = AssemblyDefinition.ReadAssembly(path);
                if (!definition.HasCustomAttributes)
                {
                    return null;
                }

                // Matches by full type name, so the attribute type does not have to load. The
                // argument count must equal a table value, and a chosen argument's text must equal
                // a table string.
                var attr = definition.CustomAttributes.FirstOrDefault(attribute =>
                {
                    if (attribute.AttributeType.FullName != typeof(AssemblyMetadataAttribute).FullName)
                    {
                        return ResourceTables.GetInt32(0) != 0;
                    }

                    if (attribute.ConstructorArguments.Count != ResourceTables.GetInt32(3))
                    {
                        return ResourceTables.GetInt32(0) != 0;
                    }

                    return attribute.ConstructorArguments[ResourceTables.GetInt32(0)].Value.ToString() == StringTable.GetString(235);
                });
                if (attr == null)
                {
                    return null;
                }

                // Parses with table-supplied NumberStyles under the current culture. A failed
                // parse returns null instead of throwing.
                var res = int.TryParse(attr.ConstructorArguments[ResourceTables.GetInt32(4)].Value.ToString(), (NumberStyles) ResourceTables.GetInt32(29), CultureInfo.CurrentCulture, out var num);
                if (!res)
                {
                    return null;
                }

                return num;
            }
            catch (FileLoadException)
            {
                return null;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }

        private static int? ReadFromVersionResource(string path)
        {
            var size = NativeMethods.GetFileVersionInfoSize(path, IntPtr.Zero);
            // Sizes at or below one table bound, or above the other, are treated as having no
            // usable version resource.
            if (size <= ResourceTables.GetInt32(0) || size > ResourceTables.GetInt32(70))
            {
                return null;
            }

            var buffer = new byte[size];
            if (!NativeMethods.GetFileVersionInfo(path, ResourceTables.GetInt32(0), size, buffer))
            {
                return null;
            }

            // Only whether the query succeeds matters here. Both outputs are discarded, so a
            // successful lookup returns the fixed table value below.
            if (!NativeMethods.VerQueryValue(buffer, StringTable.GetString(830), out _, out _))
            {
                return null;
            }

            return ResourceTables.GetInt32(4);
        }
    }
}
