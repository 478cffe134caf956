using System;

internal sealed class ResourceArrays
{
    private sealed class PrimitiveArrayStore
    {
        private static readonly ResourceNameProvider resourceNameProvider;

        public static readonly PrimitiveArrayStore Instance;

        internal int[] intValues;

        internal long[] longValues;

        internal float[] floatValues;

        internal double[] doubleValues;

        static PrimitiveArrayStore()
        {
            // The instance constructor calls resourceNameProvider, so it has to be set before
            // Instance is built.
            resourceNameProvider = GetResourceName;
            Instance = new PrimitiveArrayStore();
        }

        private PrimitiveArrayStore()
        {
            System.IO.MemoryStream networkStream = AesStreamDecryptor.DecryptStream(System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(PrimitiveArrayStore)).Assembly.GetManifestResourceStream(resourceNameProvider()));
            ReadArrays(networkStream);
        }

        private void ReadArrays(System.IO.Stream stream)
        {
            // The sections are read in a fixed order: int, long, float, double. Each starts with
            // its own masked count.
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(stream);

            int count = binaryReader.ReadInt32() ^ 890224827;
            // A count of zero or less leaves that array null, so its getter throws
            // NullReferenceException.
            if (count > 0)
            {
                intValues = new int[count];
                // The loop counts down, so the first value read lands in the last slot.
                while (--count >= 0)
                {
                    intValues[count] = binaryReader.ReadInt32() ^ 1450039510;
                }
            }

            count = binaryReader.ReadInt32() ^ 0x66BE6A7E;
            if (count > 0)
            {
                longValues = new long[count];
                while (--count >= 0)
                {
                    // The mask is a positive int widened to long, so only the low 32 bits are
                    // flipped.
                    longValues[count] = binaryReader.ReadInt64() ^ 937936540;
                }
            }

            count = binaryReader.ReadInt32() ^ 158403864;
            if (count > 0)
            {
                floatValues = new float[count];
                while (--count >= 0)
                {
                    // Float and double values are read unmasked.
                    floatValues[count] = binaryReader.ReadSingle();
                }
            }

            count = binaryReader.ReadInt32() ^ 0x74555A49;
            if (count > 0)
            {
                doubleValues = new double[count];
                while (--count >= 0)
                {
                    doubleValues[count] = binaryReader.ReadDouble();
                }
            }
        }

        internal static System.Array ReadArray(System.IO.MemoryStream stream)
        {
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(stream);
            // Layout: type name string, masked length, one element code byte, then the elements.
            string typeName = binaryReader.ReadString();
            int length = binaryReader.ReadInt32() ^ 1454681731;
            byte elementCode = binaryReader.ReadByte();
            // This throws if the name doesn't resolve, even for codes 1 and 2, whose result
            // ignores the type.
            System.Type elementType = System.Type.GetType(typeName, true);

            if (elementCode == 1)
            {
                byte[] bytes = new byte[length];
                binaryReader.Read(bytes, 0, length);
                return bytes;
            }

            if (elementCode == 2)
            {
                return binaryReader.ReadChars(length);
            }

            // SetValue needs each boxed value to fit elementType, so the code must match the type
            // named.
            System.Array array = System.Array.CreateInstance(elementType, length);
            ReadElements(elementCode, array, length, binaryReader);
            return array;
        }

        private static void ReadElements(byte elementCode, System.Array array, int length, System.IO.BinaryReader reader)
        {
            // With length 0 no element is read and the code is never checked. Any code outside
            // 3–13 then throws here.
            for (int index = 0; index < length; index++)
            {
                object value;
                switch (elementCode)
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

    private delegate string ResourceNameProvider();

    public static int GetInt(int index)
    {
        return PrimitiveArrayStore.Instance.intValues[index];
    }

    public static long GetInt64(int index)
    {
        return PrimitiveArrayStore.Instance.longValues[index];
    }

    public static float GetSingle(int index)
    {
        return PrimitiveArrayStore.Instance.floatValues[index];
    }

    public static double GetDouble(int index)
    {
        return PrimitiveArrayStore.Instance.doubleValues[index];
    }

    public static Array Deserialize(byte[] data)
    {
        // The stream from yeywkgpojc is owned here and disposed once the array has been read.
        System.IO.MemoryStream networkStream = AesStreamDecryptor.DecryptStream(new System.IO.MemoryStream(data));
        try
        {
            return PrimitiveArrayStore.ReadArray(networkStream);
        }
        finally
        {
            if (networkStream != null)
            {
                networkStream.Dispose();
            }
        }
    }

    public static string GetResourceName()
    {
        char[] array = "8& \u000f\u0017".ToCharArray();
        int num = array.Length;
        while (--num >= 0)
        {
            array[num] = (char)(array[num] ^ 0x56);
        }

        return new string(array);
    }

    internal static int TranslateCode(int code)
    {
        switch (code)
        {
            case 110:
                return -3;
            case 111:
                return -32;
            case 119:
                return -18;
            case 124:
                return -12;
            default:
                // Codes not listed all map to -1.
                return -1;
        }
    }
}
