/*
 * Supplies numeric constants and typed arrays read from binary data that is first passed through
 * ResourceStreamDecoder.Decode. The four typed getters index into arrays held by one ArrayStore
 * instance. That instance is built when ArrayStore is first used, and its constructor reads the
 * manifest resource named by the string GetResourceKey builds. DeserializeArray works apart from
 * that store: it decodes a caller-supplied byte array and reads one self-describing array from it.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class ArrayResources
{
    public static int GetInt(int index)
    {
        return ArrayStore.Instance.IntValues[index];
    }

    public static long GetLong(int index)
    {
        return ArrayStore.Instance.LongValues[index];
    }

    public static float GetFloat(int index)
    {
        return ArrayStore.Instance.FloatValues[index];
    }

    public static double GetDouble(int index)
    {
        return ArrayStore.Instance.DoubleValues[index];
    }

    public static Array DeserializeArray(byte[] data)
    {
        using (var stream = ResourceStreamDecoder.Decode(new MemoryStream(data)))
        {
            return ArrayStore.ReadObjectArray(stream);
        }
    }

    /// <summary>
    /// Builds the resource name by XOR-ing each character of a fixed string with 122, walking from
    /// last to first; the order does not change the result because each character is handled on its
    /// own.
    /// </summary>
    public static string GetResourceKey()
    {
        var chars = "\u001B,\n\u001E,".ToCharArray();
        for (var i = chars.Length - 1; i >= 0; i--)
        {
            chars[i] = (char)(chars[i] ^ 122);
        }

        return new string(chars);
    }

    private delegate string NameGetter();

    /// <summary>
    /// The static constructor assigns ResourceNameGetter before creating Instance because the
    /// instance constructor calls that delegate to name the resource; swapping the two lines would
    /// call a null delegate.
    /// </summary>
    private sealed class ArrayStore
    {
        private static readonly NameGetter ResourceNameGetter;
        public static readonly ArrayStore Instance;
        /// <summary>
        /// Each array stays null when its stored count is zero or negative, so the matching getter
        /// then throws NullReferenceException instead of IndexOutOfRangeException.
        /// </summary>
        internal int[] IntValues;
        internal long[] LongValues;
        internal float[] FloatValues;
        internal double[] DoubleValues;

        static ArrayStore()
        {
            ResourceNameGetter = new NameGetter(GetResourceKey);
            Instance = new ArrayStore();
        }

        private ArrayStore()
        {
            var stream = ResourceStreamDecoder.Decode(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameGetter()));
            ReadValues(stream);
        }

        private void ReadValues(Stream stream)
        {
            var reader = new BinaryReader(stream);

            // Each section is a count masked by its own XOR constant, followed by that many
            // entries, and the sections must be read in the order int, long, float, double.
            var count = reader.ReadInt32() ^ 637090936;
            if (count > 0)
            {
                IntValues = new int[count];
                // The pre-decrement loop fills from the top index down, so the first stored value
                // lands at the last slot; for a count of 3 the entries go to indices 2, 1, 0.
                while ((count = count - 1) >= 0)
                {
                    IntValues[count] = reader.ReadInt32() ^ 1557779758;
                }
            }

            count = reader.ReadInt32() ^ 945392743;
            if (count > 0)
            {
                LongValues = new long[count];
                while ((count = count - 1) >= 0)
                {
                    LongValues[count] = reader.ReadInt64() ^ 108179680;
                }
            }

            count = reader.ReadInt32() ^ 184944925;
            if (count > 0)
            {
                FloatValues = new float[count];
                while ((count = count - 1) >= 0)
                {
                    // Float and double entries are stored without a mask, unlike the counts and
                    // the integer entries.
                    FloatValues[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 588938280;
            if (count > 0)
            {
                DoubleValues = new double[count];
                while ((count = count - 1) >= 0)
                {
                    DoubleValues[count] = reader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// Expected layout is a type name string, a masked element count, then a type code byte;
        /// the type name is resolved even for codes 1 and 2, so an unresolvable name throws before
        /// any data is read.
        /// </summary>
        internal static Array ReadObjectArray(Stream stream)
        {
            var reader = new BinaryReader(stream);
            var typeName = reader.ReadString();
            var count = reader.ReadInt32() ^ 921593534;
            var typeCode = reader.ReadByte();
            var elementType = Type.GetType(typeName, true);

            if (typeCode == 1)
            {
                var bytes = new byte[count];
                reader.Read(bytes, 0, count);
                return bytes;
            }

            if (typeCode == 2)
            {
                return reader.ReadChars(count);
            }

            // For the remaining codes the array gets the named element type, and each boxed value
            // is stored through SetValue, which throws if the read type cannot be assigned to that
            // element type.
            var result = Array.CreateInstance(elementType, count);
            FillArray(typeCode, result, count, reader);
            return result;
        }

        private static void FillArray(byte typeCode, Array target, int count, BinaryReader reader)
        {
            for (var i = 0; i < count; i++)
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
                        // Codes outside 3 to 13 throw on the first element; with a count of zero
                        // the loop never runs, so an unknown code passes without error.
                        throw new InvalidOperationException();
                }

                target.SetValue(value, i);
            }
        }
    }
}
