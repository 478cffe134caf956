/*
 * Reads a Squirrel-aware version number from executables. It first looks for an AssemblyMetadata
 * attribute named SquirrelAwareVersion, read with Mono.Cecil. If that gives nothing, it looks for
 * a SquirrelAwareVersion string in the Win32 version resource. GetAssemblyVersion combines the two
 * lookups, and FindAssembliesBelowVersion applies it to every .exe directly inside a directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Mono.Cecil;
using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;

namespace TordaLor.Squirrel.Core
{
    internal static class AssemblyVersionReader
    {
        public static List<string> FindAssembliesBelowVersion([NotNull] string directoryPath, int minVersion = 1)
        {
            // Only top-level files ending in .exe are checked. A file with no readable version
            // counts as -1, so with the default minVersion of 1 it is left out, and files with
            // version 1 or more are kept.
            var rtn = new DirectoryInfo(directoryPath)
                                 .EnumerateFiles()
                                 .Where(x => x.Name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                                 .Select(x => x.FullName)
                                 .Where(x => (GetAssemblyVersion(x) ?? -1) >= minVersion)
                                 .ToList();

            return rtn;
        }

        [CanBeNull]
        public static int? GetAssemblyVersion([NotNull] string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            
            // The path is made absolute before the retried lookup. The attribute read is tried
            // first, and the version resource is used only when the attribute read yields null.
            filePath = Path.GetFullPath(filePath);
            return Utility.Retry(() => GetVersionFromAttribute(filePath) ?? GetVersionFromVersionInfo(filePath), 2);
        }
        
        private static int? GetVersionFromAttribute([NotNull] string filePath)
        {
            try
            {
                var module = AssemblyDefinition.ReadAssembly(filePath);
                if (!module.HasCustomAttributes)
                {
                    return default;
                }

                // Matches AssemblyMetadata by its full type name with exactly two constructor
                // arguments, the key first and the value second.
                var attribute = module.CustomAttributes.FirstOrDefault(x => x.AttributeType.FullName == typeof(System.Reflection.AssemblyMetadataAttribute).FullName && x.ConstructorArguments.Count == 2 && x.ConstructorArguments[0].Value.ToString() == "SquirrelAwareVersion");

                if (attribute == null)
                {
                    return default;
                }

                if (!int.TryParse(attribute.ConstructorArguments[1].Value.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.CurrentCulture, out var ver))
                {
                    return default;
                }

                return ver;
            }
            catch (FileLoadException)
            {
                return default;
            }
            catch (BadImageFormatException)
            {
                // When the image can't be read, a sibling file with a .nuspec extension is tried
                // instead (app.exe gives app.nuspec). The path comparison stops the recursion from
                // re-reading the same file.
                var realNuSpec = new FileInfo(Path.ChangeExtension(filePath, ".nuspec"));
                
                if (realNuSpec.Exists && !string.Equals(realNuSpec.FullName, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return GetAssemblyVersion(realNuSpec.FullName);
                }

                return default;
            }
        }
        
        internal static int? GetVersionFromVersionInfo(string filePath)
        {
            var versionDataLength = NativeMethods.GetFileVersionInfoSize(filePath, IntPtr.Zero);
            if (versionDataLength <= 0)
            {
                return default;
            }
            var versionData = new byte[versionDataLength];
            if (!NativeMethods.GetFileVersionInfo(filePath, 0, versionDataLength, versionData))
            {
                return default;
            }
            if (!NativeMethods.VerQueryValue(versionData, "\\StringFileInfo\\040904b0\\SquirrelAwareVersion", out var versionStringPointer, out _))
            {
                return default;
            }

            // Only the presence of the entry is checked, so any value found yields 1.
            return 1;
        }
    }
}
