/*
 * Loads tables of int, long, float and double constants from an embedded assembly resource the
 * first time any getter runs, and rebuilds typed arrays from serialized byte blobs. The nested
 * Tables singleton reads the resource named by ResolveResourceName through hmqkxvluko.tquebgbzan
 * and fills all four arrays in one pass. The Get* methods then just index into those arrays.
 * DeserializeArray sends in-memory data through the same wrapper and hands it to ReadArray.
 */
using System;
using System.IO;
using System.Reflection;

namespace TordaLor.Modularity
{
    internal sealed class ResourceTable
    {
        private delegate string NameResolver();

        private sealed class Tables
        {
            private static readonly NameResolver nameResolver;
            public static readonly Tables Instance;
            internal int[] int32Values;
            internal long[] int64Values;
            internal float[] singleValues;
            internal double[] doubleValues;

            /// <summary>
            /// nameResolver must be assigned before Instance is built, because the private
            /// constructor calls it; with the two lines swapped it would still be null at that
            /// point.
            /// </summary>
            static Tables()
            {
                nameResolver = ResolveResourceName;
                Instance = new Tables();
            }

            private Tables()
            {
                Stream stream = hmqkxvluko.tquebgbzan(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameResolver()));
                ReadValues(stream);
            }

            /// <summary>
            /// Reads four sections in a fixed order: int32, int64, single, double. Each section
            /// starts with a count that is unmasked by XOR with its own constant. A count of zero
            /// or less leaves that array null, so any later getter for it throws
            /// NullReferenceException.
            /// </summary>
            private void ReadValues(Stream stream)
            {
                BinaryReader reader = new BinaryReader(stream);

                int count = reader.ReadInt32() ^ 623117320;
                if (count > 0)
                {
                    int32Values = new int[count];
                    // Fills from the end: with a count of 3, the first value read lands at index
                    // 2, then 1, then 0.
                    while (--count >= 0)
                    {
                        // Integer elements carry an XOR mask of their own; the float and double
                        // sections below store their values as read.
                        int32Values[count] = reader.ReadInt32() ^ 1553980472;
                    }
                }

                count = reader.ReadInt32() ^ 1194265818;
                if (count > 0)
                {
                    int64Values = new long[count];
                    while (--count >= 0)
                    {
                        int64Values[count] = reader.ReadInt64() ^ 743975;
                    }
                }

                count = reader.ReadInt32() ^ 287160311;
                if (count > 0)
                {
                    singleValues = new float[count];
                    while (--count >= 0)
                    {
                        singleValues[count] = reader.ReadSingle();
                    }
                }

                count = reader.ReadInt32() ^ 429210762;
                if (count > 0)
                {
                    doubleValues = new double[count];
                    while (--count >= 0)
                    {
                        doubleValues[count] = reader.ReadDouble();
                    }
                }
            }

            /// <summary>
            /// Expects a type name, a masked length and a kind byte, in that order. Type.GetType is
            /// called with throwOnError set to true, so a name that cannot be resolved throws even
            /// for kinds 1 and 2, which never use the type.
            /// </summary>
            internal static Array ReadArray(Stream stream)
            {
                BinaryReader reader = new BinaryReader(stream);
                string typeName = reader.ReadString();
                int length = reader.ReadInt32() ^ 763812694;
                byte kind = reader.ReadByte();
                Type elementType = Type.GetType(typeName, true);

                if (kind == 1)
                {
                    byte[] bytes = new byte[length];
                    reader.Read(bytes, 0, length);
                    return bytes;
                }

                if (kind == 2)
                {
                    // Kind 2 decodes with the reader's default UTF-8 encoding, so length counts
                    // characters rather than bytes.
                    return reader.ReadChars(length);
                }

                Array result = Array.CreateInstance(elementType, length);
                ReadElements(kind, result, length, reader);
                return result;
            }

            /// <summary>
            /// Maps kind codes 3 to 13 to the matching BinaryReader primitive, and any other code
            /// throws InvalidOperationException on the first element. A count of zero returns
            /// without checking the kind. SetValue throws if the boxed value cannot be stored in
            /// the array's element type, so the kind must agree with the type name.
            /// </summary>
            private static void ReadElements(byte kind, Array array, int count, BinaryReader reader)
            {
                for (int index = 0; index < count; index++)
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

        /// <summary>
        /// Each getter forces the tables to load on first use; an index outside that section's
        /// range throws IndexOutOfRangeException.
        /// </summary>
        public static int GetInt32(int index)
        {
            return Tables.Instance.int32Values[index];
        }

        public static long GetInt64(int index)
        {
            return Tables.Instance.int64Values[index];
        }

        public static float GetSingle(int index)
        {
            return Tables.Instance.singleValues[index];
        }

        public static double GetDouble(int index)
        {
            return Tables.Instance.doubleValues[index];
        }

        public static Array DeserializeArray(byte[] data)
        {
            // The using block disposes the stream returned by hmqkxvluko.tquebgbzan once ReadArray
            // has finished.
            using (Stream stream = hmqkxvluko.tquebgbzan(new MemoryStream(data)))
            {
                return Tables.ReadArray(stream);
            }
        }

        /// <summary>
        /// Builds the manifest resource name by XORing each character of the literal with 141; the
        /// loop direction does not affect the result.
        /// </summary>
        public static string ResolveResourceName()
        {
            char[] chars = "ÔÇüÅ".ToCharArray();

            for (int i = chars.Length - 1; i >= 0; i--)
            {
                chars[i] = (char)(chars[i] ^ 141);
            }

            return new string(chars);
        }
    }
}
