/*
 * Finds a simple integer version for files in a folder and keeps the files that reach a minimum.
 * FindOutdatedAssemblies filters the folder's top-level files by a name suffix and asks
 * GetAssemblyVersion for each. That method first reads metadata attributes through Mono.Cecil and
 * falls back to the NativeImage version-info calls only when the metadata yields null. Both steps
 * run inside ResultRunner.Retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Core
{
    internal static class AssemblyVersionScanner
    {
        public static List<string> FindOutdatedAssemblies(string directoryPath, int minimumVersion = 1)
        {
            var dir = new DirectoryInfo(directoryPath);

            return dir.EnumerateFiles()
                .Where(file => file.Name.EndsWith(StringResources.GetString(25396), (StringComparison)ConstantResources.GetInt32(13)))
                .Select(file => file.FullName)
                .Where(filePath =>
                {
                    var ver = GetAssemblyVersion(filePath);
                    // A file without a readable version counts as -1. With the default minimum of
                    // 1 such a file is dropped, while a file with version 3 is kept.
                    return (ver ?? -1) >= minimumVersion;
                })
                .ToList();
        }

        public static Nullable<int> GetAssemblyVersion(string filePath)
        {
            // A missing file returns null before any retry or parsing starts.
            if (!File.Exists(filePath))
            {
                return null;
            }

            var fullName = Path.GetFullPath(filePath);
            // The version resource is consulted only when the metadata lookup returns null. The 2
            // is passed through to Retry.
            return ResultRunner.Retry(() =>
            {
                return GetVersionFromAssemblyMetadata(fullName)
                    ?? GetVersionFromVersionResource(fullName);
            }, 2);
        }

        static Nullable<int> GetVersionFromAssemblyMetadata(string filePath)
        {
            // Only FileLoadException and BadImageFormatException become null. Any other exception
            // leaves this method.
            try
            {
                var assemblyDefinition = AssemblyDefinition.ReadAssembly(filePath);
                if (!assemblyDefinition.HasCustomAttributes) return null;
                // A match needs an AssemblyMetadataAttribute with exactly two constructor
                // arguments, whose first argument equals a key from the string table.
                var versionAttr = assemblyDefinition.CustomAttributes.FirstOrDefault(attribute
                    => attribute.AttributeType.FullName == typeof(System.Reflection.AssemblyMetadataAttribute).FullName &&
                       attribute.ConstructorArguments.Count == 2 &&
                       attribute.ConstructorArguments[0].Value.ToString() == StringResources.GetString(25401));
                if (versionAttr == null) return null;
                // The second argument is parsed with number styles from the constant table and the
                // current culture. Text that fails to parse gives null, not an exception.
                if (!int.TryParse(versionAttr.ConstructorArguments[1].Value.ToString(),
                    (System.Globalization.NumberStyles)ConstantResources.GetInt32(29),
                    System.Globalization.CultureInfo.CurrentCulture,
                    out int simpleVersion)) return null;
                return simpleVersion;
            }
            catch (FileLoadException)
            {
                // not a .net assembly / invalid cil format
                return null;
            }
            catch (BadImageFormatException)
            {
                // not a .net assembly / invalid cil format
                return null;
            }
        }

        static Nullable<int> GetVersionFromVersionResource(string filePath)
        {
            var fileHandle = NativeImage.GetFileVersionInfoSize(filePath, IntPtr.Zero);
            // A size of zero or less, or one above the limit from the constant table, is rejected
            // before any buffer is allocated.
            if (fileHandle <= 0 || fileHandle > ConstantResources.GetInt32(70)) {
                return null;
            }
            var buffer = new byte[fileHandle];
            if (!NativeImage.GetFileVersionInfo(filePath, 0, fileHandle, buffer)) {
                return null;
            }

            // The result depends only on whether the queried entry exists. The returned pointer is
            // never read, so any hit yields version 1.
            if (!NativeImage.VerQueryValue(buffer, StringResources.GetString(25542), out IntPtr value, out int _)) {
                return null;
            }

            return 1;
        }
    }
}
