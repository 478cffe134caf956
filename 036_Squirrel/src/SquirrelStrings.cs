/*
 * Loads two lookup tables from compressed resources embedded in the executing assembly and serves
 * their entries by number: StringResources maps integer keys to strings, and ConstantResources
 * holds arrays of int, long, float and double values. Each table is a private nested singleton
 * built by its static initializer on first use. The initializer reads the manifest resource
 * through DeflateStreams.Decompress, and the resource name comes from a small XOR routine in the
 * outer class. ConstantResources can also rebuild a typed array from a compressed byte buffer the
 * caller supplies. An unknown key or index throws rather than returning a default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources
{
    public static string GetString(int id)
    {
        // The first call builds the table by reading the resource. An id the table did not load
        // throws KeyNotFoundException.
        return StringTable.StringTableInstance.Lookup(id);
    }

    public static string DecodeText(int id)
    {
        char[] chars = "×ÐÏð".ToCharArray();
        int i = chars.Length;
        while (--i >= 0)
        {
            // Each character is XORed with 157 and with id, from the last character to the first.
            // XOR is its own inverse, so applying the same step twice returns the input. The table
            // passes id 0, so only the 157 mask applies there.
            chars[i] = (char)(chars[i] ^ 157 ^ id);
        }
        return new string(chars);
    }

    private sealed class StringTable
    {
        /// <summary>
        /// Declared before StringTableInstance so that static initialization assigns the delegate
        /// first. In the reverse order the constructor would invoke a null delegate.
        /// </summary>
        private static readonly TextDecoder ResourceNameDecoder = DecodeText;
        public static readonly StringTable StringTableInstance = new StringTable();
        private readonly Dictionary<int, string> strings;

        private StringTable()
        {
            Stream stream = DeflateStreams.Decompress(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameDecoder(0)));
            BinaryReader reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            long length = stream.Length;
            while (stream.Position < length)
            {
                // The key comes from the byte offset where the string starts, taken before
                // ReadString advances. A string at offset p gets key (p + 79) ^ 20128, and
                // GetString callers must pass that value. Distinct offsets give distinct keys,
                // because adding a constant and XORing with a fixed mask are both one-to-one, so
                // Add never sees a duplicate.
                strings.Add(((int)stream.Position + 79) ^ 20128, reader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            return strings[id];
        }
    }

    private delegate string TextDecoder(int id);
}

internal sealed class ConstantResources
{
    public static int GetInt32(int index)
    {
        // Ints stays null when its stored count was zero or less, so a call then throws
        // NullReferenceException. Otherwise an index past the end throws IndexOutOfRangeException.
        // The other three getters follow the same rule.
        return ConstantTable.ConstantTableInstance.Ints[index];
    }

    public static long GetInt64(int index)
    {
        return ConstantTable.ConstantTableInstance.Longs[index];
    }

    public static float GetSingle(int index)
    {
        return ConstantTable.ConstantTableInstance.Floats[index];
    }

    public static double GetDouble(int index)
    {
        return ConstantTable.ConstantTableInstance.Doubles[index];
    }

    public static Array Deserialize(byte[] data)
    {
        // The decompressed stream is disposed whether ReadArray returns or throws.
        using (Stream stream = DeflateStreams.Decompress(new MemoryStream(data)))
        {
            return ConstantTable.ReadArray(stream);
        }
    }

    public static string DecodeKey()
    {
        char[] chars = "*\u000E\u001D+=".ToCharArray();
        int i = chars.Length;
        while (--i >= 0)
        {
            // Unlike DecodeText, this takes no parameter, so each character is only XORed with
            // 103.
            chars[i] = (char)(chars[i] ^ 103);
        }
        return new string(chars);
    }

    private sealed class ConstantTable
    {
        /// <summary>
        /// Declared ahead of ConstantTableInstance for the same reason: the constructor needs the
        /// delegate already assigned.
        /// </summary>
        private static readonly KeyDecoder ResourceNameDecoder = DecodeKey;
        public static readonly ConstantTable ConstantTableInstance = new ConstantTable();
        internal int[] Ints;
        internal long[] Longs;
        internal float[] Floats;
        internal double[] Doubles;

        private ConstantTable()
        {
            Stream stream = DeflateStreams.Decompress(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameDecoder()));
            ReadConstants(stream);
        }

        private void ReadConstants(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // Sections come in a fixed order: ints, longs, floats, doubles. Each starts with a
            // count XORed with its own mask. A decoded count of zero or less skips the section and
            // leaves its array null.
            int count = reader.ReadInt32() ^ 1865231329;
            if (count > 0)
            {
                Ints = new int[count];
                // Filling runs from the last index down, so the first value in the stream lands at
                // the highest index. For a count of 3 the reads go to indices 2, 1, 0.
                while (--count >= 0)
                {
                    Ints[count] = reader.ReadInt32() ^ 569223274;
                }
            }

            count = reader.ReadInt32() ^ 1461840710;
            if (count > 0)
            {
                Longs = new long[count];
                while (--count >= 0)
                {
                    // The int mask widens to a positive long, so only the low 32 bits of each
                    // value are flipped.
                    Longs[count] = reader.ReadInt64() ^ 2078699486;
                }
            }

            count = reader.ReadInt32() ^ 766486515;
            if (count > 0)
            {
                Floats = new float[count];
                while (--count >= 0)
                {
                    // Floats and doubles are stored without a mask.
                    Floats[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 354082023;
            if (count > 0)
            {
                Doubles = new double[count];
                while (--count >= 0)
                {
                    Doubles[count] = reader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            string typeName = reader.ReadString();
            int length = reader.ReadInt32() ^ 483379608;
            byte kind = reader.ReadByte();
            // Resolution uses throwOnError true and happens before the kind is checked. An
            // unresolvable name therefore throws even for byte and char arrays, which never use
            // the type.
            Type elementType = Type.GetType(typeName, true);

            if (kind == 1)
            {
                byte[] bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
            {
                return reader.ReadChars(length);
            }

            // Kinds other than 1 and 2 build an array of the named element type and fill it one
            // value at a time.
            Array array = Array.CreateInstance(elementType, length);
            ReadElements(kind, array, length, reader);
            return array;
        }

        private static void ReadElements(byte kind, Array array, int length, BinaryReader reader)
        {
            // For length 0 the loop body never runs, so an unknown kind is rejected only when
            // there is at least one element.
            for (int index = 0; index < length; index++)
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
                        throw new InvalidOperationException();
                }

                // The named element type must accept the boxed value read for this kind, or
                // SetValue fails.
                array.SetValue(value, index);
            }
        }
    }

    private delegate string KeyDecoder();
}
