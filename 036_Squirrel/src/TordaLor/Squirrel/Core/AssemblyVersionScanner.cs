/*
 * Finds files in a directory whose names end with a stored suffix and keeps those whose version
 * compares against a minimum as the stored constant requires. Each file's version comes first from
 * an assembly-level metadata attribute read through Mono.Cecil, and only when that gives nothing
 * from native version resources. Both lookups run inside Retrier.InvokeWithRetry. When a file is
 * not a valid managed image, a companion file with another extension is read through
 * ReadFileVersion again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Mono.Cecil;
using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Core
{
    internal static class AssemblyVersionScanner
    {
        [NotNull]
        public static List<string> ListFilesBelowVersion([NotNull] string directoryPath, int minimumVersion = 1)
        {
            var directory = new DirectoryInfo(directoryPath);

            var files = directory.
                EnumerateFiles()
                .Where(IsMatchingFile)
                .Select(file => file.FullName)
                .Where(filePath => (ReadFileVersion(filePath).GetValueOrDefault(-1) < minimumVersion ? 1 : 0) == ArrayResources.GetInt(0))
                .ToList();

            return files;
        }

        public static int? ReadFileVersion([NotNull] string filePath)
        {
            // A missing file returns null at once, without entering the retry loop.
            if (!File.Exists(filePath))
            {
                return null;
            }

            var fullPath = Path.GetFullPath(filePath);
            return Retrier.InvokeWithRetry(() =>
            {
                var metadataVersion = ReadMetadataVersion(fullPath);
                if (metadataVersion.HasValue)
                {
                    return metadataVersion;
                }

                return ReadNativeVersion(fullPath);
            }, ArrayResources.GetInt(3));
        }

        [CanBeNull]
        private static int? ReadMetadataVersion([NotNull] string filePath)
        {
            try
            {
                var assembly = AssemblyDefinition.ReadAssembly(filePath);
                if (!assembly.HasCustomAttributes)
                {
                    return null;
                }

                var versionAttribute = assembly.CustomAttributes.FirstOrDefault(IsVersionAttribute);
                if (versionAttribute == null)
                {
                    return null;
                }

                int result;
                // The constructor argument at a stored index is parsed with stored NumberStyles
                // and the current culture; a parse failure yields null instead of throwing.
                if (!int.TryParse(versionAttribute.ConstructorArguments[ArrayResources.GetInt(4)].Value.ToString(), (NumberStyles)ArrayResources.GetInt(29), CultureInfo.CurrentCulture, out result))
                {
                    return null;
                }

                return result;
            }
            catch (FileLoadException)
            {
                return null;
            }
            catch (BadImageFormatException)
            {
                var companionFile = new FileInfo(Path.ChangeExtension(filePath, StringResources.GetString(44314)));
                // The path comparison stops a companion that resolves to this same file from
                // recursing into itself.
                if (companionFile.Exists && !string.Equals(companionFile.FullName, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return ReadFileVersion(companionFile.FullName);
                }

                return null;
            }
        }

        [CanBeNull]
        private static int? ReadNativeVersion([NotNull] string filePath)
        {
            var infoSize = NativeImageApi.GetFileInfo(filePath, default(IntPtr));
            // The reported size must fall inside bounds set by two stored constants before the
            // buffer is allocated.
            if (infoSize <= ArrayResources.GetInt(0) || infoSize > ArrayResources.GetInt(70))
            {
                return null;
            }

            var versionInfo = new byte[infoSize];

            if (!NativeImageApi.ReadVsFileVersionInfo(filePath, ArrayResources.GetInt(0), infoSize, versionInfo))
            {
                return null;
            }

            if (!NativeImageApi.VerQueryValueW(versionInfo, StringResources.GetString(44310), out var result, out var resultLength))
            {
                return null;
            }

            // After all three native calls succeed, the version returned is a stored constant.
            return ArrayResources.GetInt(4);
        }

        private static bool IsMatchingFile(FileInfo file)
        {
            return file.Name.EndsWith(StringResources.GetString(44744), (StringComparison)ArrayResources.GetInt(13));
        }

        private static bool IsVersionAttribute(CustomAttribute attribute)
        {
            // A match needs the AssemblyMetadataAttribute full name, the stored number of
            // constructor arguments, and a key argument equal to a stored string; each failed
            // check returns the outcome of comparing a stored constant with zero.
            if (attribute.AttributeType.FullName != typeof(AssemblyMetadataAttribute).FullName)
            {
                return ArrayResources.GetInt(0) != 0;
            }

            if (attribute.ConstructorArguments.Count != ArrayResources.GetInt(3))
            {
                return ArrayResources.GetInt(0) != 0;
            }

            return attribute.ConstructorArguments[ArrayResources.GetInt(0)].Value.ToString() == StringResources.GetString(44739);
        }
    }
}
