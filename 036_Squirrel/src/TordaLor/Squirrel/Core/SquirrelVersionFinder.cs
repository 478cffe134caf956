/*
 * Reads a version number marked in a file, from assembly metadata or from the Win32 version
 * resource, and lists the files in a directory whose number meets a minimum.
 * GetFilePathsBelowVersion maps each file's full path through GetFileVersion, which tries the
 * managed reader first and uses the native reader only when that yields null. Files with no
 * readable version count as -1, so they are kept only when the minimum is -1 or lower.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Cecil;
using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Core
{
    internal static class SquirrelVersionFinder
    {
        public static List<string> GetFilePathsBelowVersion(string directoryPath, int minimumVersion = 1)
        {
            return new DirectoryInfo(directoryPath).EnumerateFiles()
                .Where(file => file.Name.EndsWith("", StringComparison.OrdinalIgnoreCase))
                .Select(file => file.FullName)
                .Where(filePath => (GetFileVersion(filePath) ?? -1) >= minimumVersion).ToList();
        }

        public static int? GetFileVersion(string filePath)
        {
            // A missing file gives null rather than an exception, which the caller turns into -1.
            if (!File.Exists(filePath))
            {
                return null;
            }
            // The path is resolved once outside the lambda, so every attempt passed to
            // Utility.Retry reads the same absolute path.
            var fullPath = Path.GetFullPath(filePath);
            return Utility.Retry<int?>(() => GetSquirrelRuntimeVersionManaged(fullPath) ?? GetSquirrelRuntimeVersionNative(fullPath), 3);
        }

        private static int? GetSquirrelRuntimeVersionManaged(string filePath)
        {
            try
            {
                var assembly = AssemblyDefinition.ReadAssembly(filePath);
                if (!assembly.HasCustomAttributes)
                {
                    return null;
                }
                // Matches an AssemblyMetadata attribute with exactly two constructor arguments
                // whose first is the key SquirrelAwareVersion; the second holds the version text.
                var attribute = assembly.CustomAttributes.FirstOrDefault(x => x.AttributeType.FullName == typeof(System.Reflection.AssemblyMetadataAttribute).FullName && x.ConstructorArguments.Count == 2 && x.ConstructorArguments[0].Value.ToString() == "SquirrelAwareVersion");
                if (attribute == null)
                {
                    return null;
                }
                // NumberStyles.Any with the current culture accepts text such as " 2 " as 2;
                // unparsable text yields null.
                if (!int.TryParse(attribute.ConstructorArguments[1].Value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out var version))
                {
                    return null;
                }
                return version;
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

        private static int? GetSquirrelRuntimeVersionNative(string filePath)
        {
            var size = NativeMethods.GetFileVersionInfoSize(filePath, IntPtr.Zero);
            // A non-positive size means no version resource could be read; oversized resources are
            // rejected before any buffer is allocated.
            if (size <= 0 || size > 2048)
            {
                return null;
            }
            var buffer = new byte[size];
            if (!NativeMethods.GetFileVersionInfo(filePath, 0, size, buffer))
            {
                return null;
            }
            // Only whether the SquirrelAwareVersion string exists is tested here.
            if (!NativeMethods.VerQueryValue(buffer, "\\StringFileInfo\\040904B0\\SquirrelAwareVersion", out var valuePointer, out var valueLength))
            {
                return null;
            }
            return 1;
        }
    }
}
