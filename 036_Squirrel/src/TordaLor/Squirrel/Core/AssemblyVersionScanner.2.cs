/*
 * Finds the files in one directory whose version is on one side of a threshold. Each file's
 * version is read first from an assembly metadata attribute through Mono.Cecil and, if that gives
 * nothing, from its native version resource. The strings and integers these steps use come from
 * two lookup tables. Each table is loaded once from an embedded manifest resource into a singleton
 * the first time its nested class is used. The constant table also keeps long, float and double
 * arrays read in order from one stream, and can rebuild a typed array from a byte buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Mono.Cecil;

using TordaLor.Squirrel.Native;
using TordaLor.Squirrel.Scaffolding;

using static ConstantTable;
using static StringTable;

namespace TordaLor.Squirrel.Core
{
    internal static class AssemblyVersionScanner
    {
        /// <summary>
        /// Looks only at the directory's top-level files and keeps those whose name ends with a
        /// suffix from the string table. A file with no readable version counts as -1, so with the
        /// default maxVersion of 1 it gives 1 (-1 &lt; 1), and a file at version 5 gives 0. Which
        /// side is kept depends on how that 1 or 0 compares with GetInt(0).
        /// </summary>
        public static List<string> ListFilesBelowVersion(string directoryPath, int maxVersion = 1)
        {
            var directory = new DirectoryInfo(directoryPath);
            return directory.EnumerateFiles()
                .Where(file => file.Name.EndsWith(GetString(49005), (StringComparison) GetInt(13)))
                .Select(file => file.FullName)
                .Where(path => ((GetVersion(path) ?? -1) < maxVersion ? 1 : 0) == GetInt(0))
                .ToList();
        }

        public static int? GetVersion(string filePath)
        {
            // A missing file returns null before any reader runs, and the caller then treats it as
            // -1.
            if (!File.Exists(filePath)) return null;
            var fullPath = Path.GetFullPath(filePath);
            // The native read runs only when the metadata read returns null. The combined attempt
            // is passed to RetryRunner along with a value from the constant table.
            return RetryRunner.Run<int?>(() => ReadMetadataVersion(fullPath) ?? ReadNativeVersion(fullPath), GetInt(3));
        }

        /// <summary>
        /// Returns null when the file is not a loadable managed assembly or has no matching
        /// attribute, which lets GetVersion fall back to the native read.
        /// </summary>
        private static int? ReadMetadataVersion(string assemblyPath)
        {
            try
            {
                var assembly = AssemblyDefinition.ReadAssembly(assemblyPath);
                if (!assembly.HasCustomAttributes) return null;
                var attribute = assembly.CustomAttributes.FirstOrDefault(
                    candidate =>
                    {
                        // Cecil exposes attribute references rather than runtime types, so the
                        // match is made on the full type name string.
                        if (candidate.AttributeType.FullName != typeof(AssemblyMetadataAttribute).FullName) return false;
                        if (candidate.ConstructorArguments.Count != GetInt(3)) return false;
                        return candidate.ConstructorArguments[GetInt(0)].Value.ToString() ==
                               GetString(49028);
                    });
                if (attribute == null) return null;
                // The version argument is parsed with a number style from the table and the
                // current culture, and text that isn't numeric gives null. Only the two exception
                // types below are caught, so any other I/O error propagates to RetryRunner.
                if (!int.TryParse(attribute.ConstructorArguments[GetInt(4)].Value.ToString(),
                    (NumberStyles) GetInt(29), CultureInfo.CurrentCulture, out var version)) return null;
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

        private static int? ReadNativeVersion(string filePath)
        {
            var size = NativeFileReader.GetFileVersionInfoSize(filePath, IntPtr.Zero);
            // A size of zero or less means there is no version resource. The upper bound limits
            // how large a buffer can be allocated.
            if (size <= GetInt(0) || size > GetInt(70)) return null;
            var buffer = new byte[size];
            if (!NativeFileReader.GetFileVersionInfo(filePath, GetInt(0), size, buffer)) return null;
            // If any native step fails, the result is null, which GetVersion passes on unchanged.
            if (!NativeFileReader.VerQueryValue(buffer, GetString(48991), out nint pointer, out int length)) return null;
            return GetInt(4);
        }
    }
}

internal sealed class StringTable
{
    private delegate string StringKeyProvider(int key);

    /// <summary>
    /// Looks the key up in the singleton dictionary; a key with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public static string GetString(int key)
    {
        return StringEntries.Instance.GetEntry(key);
    }

    /// <summary>
    /// Builds the resource name by XOR-ing each character of a fixed string with a constant and
    /// with the key. The result has the same length as that fixed string.
    /// </summary>
    public static string DecodeKey(int key)
    {
        var chars = "ÑàúñÊ".ToCharArray();
        for (var index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char) (chars[index] ^ 137 ^ key);
        }

        return new string(chars);
    }

    private sealed class StringEntries
    {
        /// <summary>
        /// Declared before Instance because static initializers run in textual order, so the
        /// provider is set before the constructor calls it.
        /// </summary>
        private static readonly StringKeyProvider resourceNameProvider = DecodeKey;
        public static readonly StringEntries Instance = new StringEntries();
        private readonly Dictionary<int, string> entries;

        private StringEntries()
        {
            var stream = StreamHelper.Wrap(Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(resourceNameProvider(0)));
            var reader = new BinaryReader(stream);
            entries = new Dictionary<int, string>();
            var length = stream.Length;
            while (stream.Position < length)
            {
                // Each entry's key comes from the stream offset where its string starts. An entry
                // at offset 0 gets (0 + 43) ^ 37405 = 37430. Offsets only increase and XOR maps
                // them one to one, so Add never sees a duplicate key.
                entries.Add(((int) stream.Position + 43) ^ 37405, reader.ReadString());
            }
        }

        public string GetEntry(int key)
        {
            return entries[key];
        }
    }
}

internal sealed class ConstantTable
{
    private delegate string StringProvider();

    /// <summary>
    /// If the int section's count was zero or negative, intValues stays null and every call throws
    /// NullReferenceException.
    /// </summary>
    public static int GetInt(int index)
    {
        return ConstantData.Instance.intValues[index];
    }

    public static long GetLong(int index)
    {
        return ConstantData.Instance.longValues[index];
    }

    public static float GetFloat(int index)
    {
        return ConstantData.Instance.floatValues[index];
    }

    public static double GetDouble(int index)
    {
        return ConstantData.Instance.doubleValues[index];
    }

    public static Array DeserializeArray(byte[] data)
    {
        // The using declaration disposes the wrapped stream after the array has been read.
        using var stream = StreamHelper.Wrap(new MemoryStream(data));
        return ConstantData.ReadArray(stream);
    }

    /// <summary>
    /// Builds the resource name by XOR-ing each character of a fixed string with one constant.
    /// </summary>
    public static string GetStringValue()
    {
        var chars = "1\t,\u0013>".ToCharArray();
        for (var index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char) (chars[index] ^ 90);
        }

        return new string(chars);
    }

    private sealed class ConstantData
    {
        /// <summary>
        /// Declared before Instance for the same reason as in StringTable: the provider must be set
        /// before the constructor runs.
        /// </summary>
        private static readonly StringProvider resourceNameProvider = GetStringValue;
        public static readonly ConstantData Instance = new ConstantData();
        internal int[] intValues;
        internal long[] longValues;
        internal float[] floatValues;
        internal double[] doubleValues;

        private ConstantData()
        {
            var stream = StreamHelper.Wrap(Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(resourceNameProvider()));
            Load(stream);
        }

        private void Load(Stream stream)
        {
            var reader = new BinaryReader(stream);

            // Each section starts with a count masked by its own constant, and its elements are
            // stored from the last index down. A count of 3 fills indexes 2, 1 and 0 in that
            // order.
            var count = reader.ReadInt32() ^ 1019268855;
            // A count of zero or less skips the section and leaves its array null. The next
            // section's header is then read right away.
            if (count > 0)
            {
                intValues = new int[count];
                while (--count >= 0)
                {
                    intValues[count] = reader.ReadInt32() ^ 888240294;
                }
            }

            count = reader.ReadInt32() ^ 1052995540;
            if (count > 0)
            {
                longValues = new long[count];
                while (--count >= 0)
                {
                    longValues[count] = reader.ReadInt64() ^ 1660695806L;
                }
            }

            count = reader.ReadInt32() ^ 2141388346;
            if (count > 0)
            {
                floatValues = new float[count];
                while (--count >= 0)
                {
                    // Float and double values are read as they are, with no mask.
                    floatValues[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 1723865533;
            if (count > 0)
            {
                doubleValues = new double[count];
                while (--count >= 0)
                {
                    doubleValues[count] = reader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            var reader = new BinaryReader(stream);
            // The header is a type name, then a masked length, then a kind byte.
            var typeName = reader.ReadString();
            var length = reader.ReadInt32() ^ 1349325533;
            var kind = reader.ReadByte();
            // With throwOnError set to true, a name that cannot be resolved throws, even for kinds
            // 1 and 2, which do not use the type.
            var elementType = Type.GetType(typeName, true);
            if (kind == 1)
            {
                var bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
            {
                return reader.ReadChars(length);
            }

            // For every other kind, an array of the named element type is created and filled in
            // place. SetValue throws if the boxed value does not fit that element type.
            var result = Array.CreateInstance(elementType, length);
            ReadElements(kind, result, length, reader);
            return result;
        }

        private static void ReadElements(byte kind, Array array, int length, BinaryReader reader)
        {
            // The kind picks one BinaryReader method, and that method is used for every element.
            for (var index = 0; index < length; index++)
            {
                object value;
                switch (kind)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    default:
                        // An unknown kind throws on the first element, after the array has already
                        // been allocated.
                        throw new InvalidOperationException();
                }

                array.SetValue(value, index);
            }
        }
    }
}
