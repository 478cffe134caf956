/*
 * Loads tables of numeric constants from an embedded assembly resource and returns them by index.
 * It also decodes single typed arrays from byte blobs. The nested ArrayTable is built once, in its
 * static constructor, when any getter is first used. It takes the resource name from DecodeText
 * through a delegate, wraps the manifest stream with ynsljlbvsg.xtxpsbuknf, and reads four
 * sections in a fixed order. LoadArray wraps a caller's bytes the same way and hands them to
 * ReadArray.
 */
using System;
using System.IO;
using System.Reflection;

sealed class ArrayResources
{
    /// <summary>
    /// An index outside the table throws IndexOutOfRangeException. If a section's stored count was
    /// zero or less, its array stays null and every getter for it throws NullReferenceException.
    /// </summary>
    public static int GetInt32(int index)
    {
        return ArrayResources.ArrayTable.Instance.Ints[index];
    }

    public static long GetInt64(int index)
    {
        return ArrayResources.ArrayTable.Instance.Longs[index];
    }

    public static float GetSingle(int index)
    {
        return ArrayResources.ArrayTable.Instance.Floats[index];
    }

    public static double GetDouble(int index)
    {
        return ArrayResources.ArrayTable.Instance.Doubles[index];
    }

    public static Array LoadArray(byte[] data)
    {
        using (var stream = ynsljlbvsg.xtxpsbuknf(new MemoryStream(data)))
        {
            return ArrayResources.ArrayTable.ReadArray(stream);
        }
    }

    /// <summary>
    /// Each character of the literal is XORed with 124, walking from the last one to the first. The
    /// result serves as the manifest resource name.
    /// </summary>
    public static string DecodeText()
    {
        var chars = "".ToCharArray();
        for (var index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char)(chars[index] ^ 124);
        }
        return new string(chars);
    }

    private sealed class ArrayTable
    {
        /// <summary>
        /// Stored counts, Int32 values and Int64 values are XORed with these keys on reading.
        /// Single and double values are read without a mask.
        /// </summary>
        private const int Int32CountKey = -1446679573 ^ -188892725;
        private const int Int32ValueKey = 250153438 ^ 338589036;
        private const int Int64CountKey = 1115600613;
        private const long Int64ValueKey = 1566619237;
        private const int SingleCountKey = 915165434;
        private const int DoubleCountKey = 330548110;
        private const int ArrayLengthKey = 1404157922;

        private static readonly ArrayResources.NameProvider resourceNameProvider;
        public static readonly ArrayTable Instance;
        internal int[] Ints;
        internal long[] Longs;
        internal float[] Floats;
        internal double[] Doubles;

        /// <summary>
        /// The name provider must be assigned before Instance. The instance constructor invokes it,
        /// and a null delegate would throw NullReferenceException.
        /// </summary>
        static ArrayTable()
        {
            resourceNameProvider = ArrayResources.DecodeText;
            Instance = new ArrayTable();
        }

        private ArrayTable()
        {
            var stream = ynsljlbvsg.xtxpsbuknf(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNameProvider.Invoke()));
            Load(stream);
        }

        /// <summary>
        /// The sections come in the order Int32, Int64, Single, Double. Each is a masked Int32
        /// count followed by that many values. A count of zero or less reads no values and leaves
        /// that array null. Arrays are filled from the last index to the first, so with a count of
        /// 3 the first stored value lands in [2] and the last in [0].
        /// </summary>
        private void Load(Stream stream)
        {
            var reader = new BinaryReader(stream);

            var count = reader.ReadInt32() ^ Int32CountKey;
            if (count > 0)
            {
                Ints = new int[count];
                while (--count >= 0)
                {
                    Ints[count] = reader.ReadInt32() ^ Int32ValueKey;
                }
            }

            count = reader.ReadInt32() ^ Int64CountKey;
            if (count > 0)
            {
                Longs = new long[count];
                while (--count >= 0)
                {
                    Longs[count] = reader.ReadInt64() ^ Int64ValueKey;
                }
            }

            count = reader.ReadInt32() ^ SingleCountKey;
            if (count > 0)
            {
                Floats = new float[count];
                while (--count >= 0)
                {
                    Floats[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ DoubleCountKey;
            if (count > 0)
            {
                Doubles = new double[count];
                while (--count >= 0)
                {
                    Doubles[count] = reader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// The blob layout is a BinaryReader length-prefixed type name, a masked Int32 length, a
        /// kind byte, then the elements. Type.GetType throws if the name can't be resolved, even
        /// for kinds 1 and 2, which don't use the type.
        /// </summary>
        internal static Array ReadArray(Stream stream)
        {
            var reader = new BinaryReader(stream);
            var typeName = reader.ReadString();
            var length = reader.ReadInt32() ^ ArrayLengthKey;
            var kind = reader.ReadByte();
            var elementType = Type.GetType(typeName, true);

            if (kind == 1)
            {
                var bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
            {
                // Characters are decoded with the reader's default UTF-8 encoding.
                return reader.ReadChars(length);
            }

            // All other kinds build an array of the named element type and fill it one boxed value
            // at a time.
            var array = Array.CreateInstance(elementType, length);
            FillArray(kind, array, length, reader);
            return array;
        }

        /// <summary>
        /// Kind codes 3 to 13 map to BinaryReader primitive reads. Any other code throws
        /// InvalidOperationException on the first element, but with a length of 0 nothing is read
        /// and nothing throws. SetValue must accept each boxed value for the array's element type.
        /// </summary>
        private static void FillArray(byte kind, Array array, int length, BinaryReader reader)
        {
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
                        throw new InvalidOperationException();
                }
                array.SetValue(value, index);
            }
        }
    }

    private delegate string NameProvider();
}
