using System;
using System.IO;
using System.Reflection;

internal sealed class mincamhlyx
{
    /// <summary>
    /// Holds the numeric constants read from the embedded resource.
    /// </summary>
    private sealed class ConstantTable
    {
        private static readonly ResourceNameDecoder resourceNameDecoder;

        public static readonly ConstantTable Instance;

        internal int[] Int32Values;

        internal long[] Int64Values;

        internal float[] SingleValues;

        internal double[] DoubleValues;

        static ConstantTable()
        {
            resourceNameDecoder = hdmnknygwt;
            Instance = new ConstantTable();
        }

        private ConstantTable()
        {
            MemoryStream memoryStream =
                AesStreamDecryptor.DecryptStream(typeof(ConstantTable).GetTypeInfo().Assembly.GetManifestResourceStream(resourceNameDecoder()));
            Load(memoryStream);
        }

        private void Load(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            int count = reader.ReadInt32() ^ 323848299;
            if (count > 0)
            {
                Int32Values = new int[count];
                while (--count >= 0)
                {
                    Int32Values[count] = reader.ReadInt32() ^ 1334833830;
                }
            }

            count = reader.ReadInt32() ^ 573360714;
            if (count > 0)
            {
                Int64Values = new long[count];
                while (--count >= 0)
                {
                    Int64Values[count] = reader.ReadInt64() ^ 133799720;
                }
            }

            count = reader.ReadInt32() ^ 175320997;
            if (count > 0)
            {
                SingleValues = new float[count];
                while (--count >= 0)
                {
                    SingleValues[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 1739891125;
            if (count > 0)
            {
                DoubleValues = new double[count];
                while (--count >= 0)
                {
                    DoubleValues[count] = reader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(MemoryStream stream)
        {
            BinaryReader reader = new BinaryReader((Stream)stream);
            string typeName = reader.ReadString();
            int count = reader.ReadInt32() ^ 979566385;
            byte typeCode = reader.ReadByte();
            Type elementType = Type.GetType(typeName, true);

            if (typeCode == 1)
            {
                byte[] bytes = new byte[count];
                reader.Read(bytes, 0, count);
                return bytes;
            }

            if (typeCode == 2)
            {
                return reader.ReadChars(count);
            }

            Array result = Array.CreateInstance(elementType, count);
            FillArray(typeCode, result, count, reader);
            return result;
        }

        private static void FillArray(byte typeCode, Array target, int count, BinaryReader reader)
        {
            for (int index = 0; index < count; index++)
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

                target.SetValue(value, index);
            }
        }
    }

    private delegate string ResourceNameDecoder();

    public static int hdmnknygwo(int index)
    {
        return ConstantTable.Instance.Int32Values[index];
    }

    public static long hdmnknygwp(int index)
    {
        return ConstantTable.Instance.Int64Values[index];
    }

    public static float hdmnknygwq(int index)
    {
        return ConstantTable.Instance.SingleValues[index];
    }

    public static double hdmnknygwr(int index)
    {
        return ConstantTable.Instance.DoubleValues[index];
    }

    public static Array hdmnknygws(byte[] data)
    {
        MemoryStream memoryStream = AesStreamDecryptor.DecryptStream(new MemoryStream(data));
        try
        {
            return ConstantTable.ReadArray(memoryStream);
        }
        finally
        {
            if (memoryStream != null)
            {
                ((IDisposable)memoryStream).Dispose();
            }
        }
    }

    public static string hdmnknygwt()
    {
        var array = "0\n\b\u001C4".ToCharArray();
        for (var i = array.Length - 1; i >= 0; i--)
        {
            array[i] = (char)(array[i] ^ 114);
        }

        return new string(array);
    }
}
