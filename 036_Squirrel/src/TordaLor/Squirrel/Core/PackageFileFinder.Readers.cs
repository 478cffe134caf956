using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Cecil;

namespace TordaLor.Squirrel.Core
{
    internal static partial class PackageFileFinder
    {
        /// <summary>
        /// The value of the version attribute (see IsVersionAttribute) of the assembly; null when the file
        /// is no .NET assembly, has no such attribute or its value is no number.
        /// </summary>
        private static int? ReadVersionFromAttributes(string filePath)
        {
            try
            {
                var assembly = AssemblyDefinition.ReadAssembly(filePath);
                var attribute = assembly.CustomAttributes.FirstOrDefault(IsVersionAttribute);
                if (attribute == null)
                {
                    return null;
                }

                return int.TryParse(attribute.ConstructorArguments[1].Value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out var version) ? version : null;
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

        private static int? ReadVersionFallback(string filePath)
        {
            return AssemblyVersionReader.GetVersionFromVersionInfo(filePath);
        }
    }
}
