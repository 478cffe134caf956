/*
 * Finds an integer version for a PE file. It first looks for an assembly metadata attribute using
 * Mono.Cecil. If that gives nothing, it checks for a named entry in the Win32 version resource.
 * ReadVersionFromFile runs the two checks in that order, so the resource check only runs when the
 * attribute check returns null. ListFilesBelowVersion applies it to each .dll file in one
 * directory and keeps no state between calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;
using Mono.Cecil;

#endregion

namespace TordaLor.Squirrel.Core
{
    static class SquirrelVersionReader
    {
        public static List<string> ListFilesBelowVersion(string dir, int minimalVersion = 1)
        {
            var df = new DirectoryInfo(dir);

            // Only the directory's top level is searched. A file with no readable version counts
            // as -1, so the default minimalVersion of 1 drops it, while a file reporting 1 is kept
            // because the test is at or above the minimum.
            return df.EnumerateFiles()
                .Where(x => x.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                .Select(x => x.FullName)
                .Where(x => (ReadVersionFromFile(x) ?? -1) >= minimalVersion)
                .ToList();
        }

        public static int? ReadVersionFromFile(string pathToPe)
        {
            if (!File.Exists(pathToPe))
            {
                return null;
            }

            var fullName = Path.GetFullPath(pathToPe);
            // The whole check chain is passed to Utility.Retry with the argument 2.
            return Utility.Retry(() => CheckSquirrelAwareAssembly(fullName) ?? CheckForUpdateUsAlt(fullName), 2);
        }

        static int? CheckSquirrelAwareAssembly(string exe)
        {
            try
            {
                // If the file fails to load or is not a managed image, the catch blocks below
                // return null; any other exception reaches the caller.
                var def = Mono.Cecil.AssemblyDefinition.ReadAssembly(exe);
                if (!def.HasCustomAttributes)
                {
                    return null;
                }

                var attr = def.CustomAttributes.FirstOrDefault(x => {
                    if (x.AttributeType.FullName != typeof(System.Reflection.AssemblyMetadataAttribute).FullName)
                    {
                        return false;
                    }

                    if (x.ConstructorArguments.Count != 2)
                    {
                        return false;
                    }
                    // The first constructor argument is the metadata key and the second holds its
                    // value.
                    return x.ConstructorArguments[0].Value.ToString() == "SquirrelAwareVersion";
                });

                if (attr == null)
                {
                    return null;
                }

                int squirrelAwareVersion;
                // The value is parsed under the current culture with thousands separators allowed,
                // so "1" gives 1, and text that does not parse gives null.
                if (!Int32.TryParse(attr.ConstructorArguments[1].Value.ToString(), NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out squirrelAwareVersion))
                {
                    return null;
                }

                return squirrelAwareVersion;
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

        static int? CheckForUpdateUsAlt(string exe)
        {
            var binaryVersion = NativeMethods.GetFileVersionInfoSize(exe, IntPtr.Zero);
            // Only positive values become the buffer length.
            if (binaryVersion <= 0)
            {
                return null;
            }

            var buf = new byte[binaryVersion];
            var actual = NativeMethods.GetFileVersionInfo(exe, 0, binaryVersion, buf);
            if (!actual)
            {
                return null;
            }

            var ptr = default(IntPtr);
            var len = default(int);
            // Only the presence of the SQRLDAT1 entry is checked, and its contents are never read,
            // so finding it always gives version 1.
            if (!NativeMethods.VerQueryValue(buf, "SQRLDAT1", out ptr, out len))
            {
                return null;
            }

            return 1;
        }
    }
}
