/*
 * Serves constant numbers and arrays from embedded binary data. The scalar getters index into four
 * typed tables, and those tables are loaded once from a manifest resource. GetArray instead parses
 * one self-describing array from a byte buffer that the caller passes in. Both paths wrap the raw
 * stream with StreamAdapter.fkfteupety before reading from it. The resource name comes from
 * GetResourceKey through the KeyProvider delegate, so the first Get* call runs the load. If that
 * load throws, every later access raises TypeInitializationException.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class ResourceTables
{
    /// <summary>
    /// Throws if the index is out of range. It also fails if this section's decoded count was zero
    /// or less, because the array is then left null.
    /// </summary>
    public static int GetInt32(int index)
    {
        return ArrayTables.Instance.int32Values[index];
    }

    public static long GetInt64(int index)
    {
        return ArrayTables.Instance.int64Values[index];
    }

    public static float GetSingle(int index)
    {
        return ArrayTables.Instance.singleValues[index];
    }

    public static double GetDouble(int index)
    {
        return ArrayTables.Instance.doubleValues[index];
    }

    /// <summary>
    /// The whole header and body format is defined by ReadArray. The using block disposes the
    /// wrapped stream once the array has been built.
    /// </summary>
    public static Array GetArray(byte[] data)
    {
        using (Stream stream = StreamAdapter.fkfteupety(new MemoryStream(data)))
        {
            return ArrayTables.ReadArray(stream);
        }
    }

    public static string GetResourceKey()
    {
        char[] array = "$\u0003\u0011($".ToCharArray();
        // Each character is XORed with 105 on its own, so the loop's direction does not change the
        // result.
        for (int i = array.Length - 1; i >= 0; i--)
        {
            array[i] = (char)(array[i] ^ 105);
        }

        return new string(array);
    }

    private sealed class ArrayTables
    {
        private static readonly KeyProvider keyProvider;
        public static readonly ArrayTables Instance;

        internal int[] int32Values;

        internal long[] int64Values;

        internal float[] singleValues;

        internal double[] doubleValues;

        static ArrayTables()
        {
            // Must be assigned before Instance is created, because the private constructor calls
            // keyProvider. Swapping these lines would make that call hit a null delegate.
            keyProvider = ResourceTables.GetResourceKey;
            Instance = new ArrayTables();
        }

        private ArrayTables()
        {
            // GetManifestResourceStream returns null when no resource has this name, so a wrong
            // key fails here during type initialization.
            Stream stream = StreamAdapter.fkfteupety(Assembly.GetExecutingAssembly().GetManifestResourceStream(keyProvider()));
            ReadTables(stream);
        }

        /// <summary>
        /// Reads four sections in a fixed order: ints, longs, floats, doubles. Each section is an
        /// Int32 count XORed with its own constant, followed by that many entries. Entries are
        /// stored from the last index down, so with a count of 3 the first value read lands in
        /// index 2.
        /// </summary>
        private void ReadTables(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);

            int count = binaryReader.ReadInt32() ^ 996835047;
            if (count > 0)
            {
                int32Values = new int[count];
                while (--count >= 0)
                {
                    int32Values[count] = binaryReader.ReadInt32() ^ 1172348961;
                }
            }

            count = binaryReader.ReadInt32() ^ 685899202;
            if (count > 0)
            {
                int64Values = new long[count];
                while (--count >= 0)
                {
                    // The int constant is widened to long, and since it is positive, only the low
                    // 32 bits of each value are flipped.
                    int64Values[count] = binaryReader.ReadInt64() ^ 1572257664;
                }
            }

            count = binaryReader.ReadInt32() ^ 233594525;
            if (count > 0)
            {
                singleValues = new float[count];
                while (--count >= 0)
                {
                    // Float and double entries are stored raw, with no XOR.
                    singleValues[count] = binaryReader.ReadSingle();
                }
            }

            count = binaryReader.ReadInt32() ^ 2010312293;
            if (count > 0)
            {
                doubleValues = new double[count];
                while (--count >= 0)
                {
                    doubleValues[count] = binaryReader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// The header is a length-prefixed type name, then an XORed Int32 length, then a one-byte
        /// type code. Type.GetType with true throws when the name does not resolve, even for codes
        /// 1 and 2, which never use the type.
        /// </summary>
        internal static Array ReadArray(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            string typeName = binaryReader.ReadString();
            int length = binaryReader.ReadInt32() ^ 1534550518;
            byte typeCode = binaryReader.ReadByte();
            Type elementType = Type.GetType(typeName, true);
            // Codes 1 and 2 return byte[] and char[] directly. All other codes build an array of
            // the named element type.
            if (typeCode == 1)
            {
                byte[] bytes = new byte[length];
                binaryReader.Read(bytes, 0, length);
                return bytes;
            }

            if (typeCode == 2)
            {
                return binaryReader.ReadChars(length);
            }

            Array array = Array.CreateInstance(elementType, length);
            FillArray(typeCode, array, length, binaryReader);
            return array;
        }

        /// <summary>
        /// Codes 3 to 13 each pick a BinaryReader method. Any other code throws on the first
        /// element, but a length of 0 returns without throwing.
        /// </summary>
        private static void FillArray(byte typeCode, Array array, int length, BinaryReader reader)
        {
            for (int i = 0; i < length; i++)
            {
                object value;
                switch (typeCode)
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

                // SetValue throws if the boxed value cannot be stored as the array's element type,
                // so the type code must agree with the type name.
                array.SetValue(value, i);
            }
        }
    }

    private delegate string KeyProvider();
}
