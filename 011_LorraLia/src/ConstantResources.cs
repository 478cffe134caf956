/*
 * Loads tables of ints, longs, floats and doubles once from an embedded assembly resource and
 * hands out single values by index, and also rebuilds typed arrays from byte buffers. The nested
 * Table builds its only instance in its static constructor, so the resource is read on the first
 * Get call. The resource name comes from GetResourceName through a delegate, and every stream
 * first passes through fwbagvppji.drbctkturb. Each section of the resource is a masked count
 * followed by that many values.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class ConstantResources
{
	private delegate string ResourceNameProvider();

	private sealed class Table
	{
		private static readonly ResourceNameProvider resourceName;

		public static readonly Table Instance;

		internal int[] ints;

		internal long[] longs;

		internal float[] floats;

		internal double[] doubles;

		static Table()
		{
			// This must be assigned before Instance is built, because the constructor calls
			// resourceName(); with the two lines swapped it would throw NullReferenceException.
			resourceName = GetResourceName;
			Instance = new Table();
		}

		private Table()
		{
			Stream stream = fwbagvppji.drbctkturb(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
			Load(stream);
		}

		private void Load(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);

			// Each count is unmasked with its own constant. A count of zero or less leaves that
			// array null, so the matching Get method then throws NullReferenceException.
			int count = reader.ReadInt32() ^ 1660350288;
			if (count > 0)
			{
				ints = new int[count];
				// The array fills from the end: with a count of 3 the loop writes indices 2, 1 and
				// 0, so the first value in the stream lands at the last index.
				while (--count >= 0)
				{
					ints[count] = reader.ReadInt32() ^ 1023228319;
				}
			}

			count = reader.ReadInt32() ^ 1186897878;
			if (count > 0)
			{
				longs = new long[count];
				while (--count >= 0)
				{
					longs[count] = reader.ReadInt64() ^ 913561461L;
				}
			}

			count = reader.ReadInt32() ^ 527476671;
			if (count > 0)
			{
				floats = new float[count];
				while (--count >= 0)
				{
					// Float and double values are read unmasked, unlike ints and longs.
					floats[count] = reader.ReadSingle();
				}
			}

			count = reader.ReadInt32() ^ 1512397017;
			if (count > 0)
			{
				doubles = new double[count];
				while (--count >= 0)
				{
					doubles[count] = reader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			string typeName = reader.ReadString();
			int length = reader.ReadInt32() ^ 1882103515;
			byte kind = reader.ReadByte();
			// Passing true makes this throw when the type name cannot be resolved, even for kinds
			// 1 and 2, which never use the type.
			Type elementType = Type.GetType(typeName, true);
			if (kind == 1)
			{
				byte[] bytes = new byte[length];
				// Read is called only once, so if the stream ends early the rest of the buffer
				// stays zero.
				reader.Read(bytes, 0, length);
				return bytes;
			}
			if (kind == 2)
			{
				return reader.ReadChars(length);
			}
			Array array = Array.CreateInstance(elementType, length);
			FillArray(kind, array, length, reader);
			return array;
		}

		/// <summary>
		/// Each value is boxed and stored with SetValue, which throws if the kind's value cannot be
		/// stored in the array's element type.
		/// </summary>
		private static void FillArray(byte kind, Array array, int length, BinaryReader reader)
		{
			for (int i = 0; i < length; i++)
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
						// This is reached for kind 0 and for any kind above 13; kinds 1 and 2 have
						// already returned.
						throw new InvalidOperationException();
				}
				array.SetValue(value, i);
			}
		}
	}

	/// <summary>
	/// An index outside the loaded table throws IndexOutOfRangeException.
	/// </summary>
	public static int GetInt32(int index)
	{
		return Table.Instance.ints[index];
	}

	public static long GetInt64(int index)
	{
		return Table.Instance.longs[index];
	}

	public static float GetSingle(int index)
	{
		return Table.Instance.floats[index];
	}

	public static double GetDouble(int index)
	{
		return Table.Instance.doubles[index];
	}

	public static Array ReadArray(byte[] data)
	{
		Stream stream = fwbagvppji.drbctkturb(new MemoryStream(data));
		Array result;
		try
		{
			result = Table.ReadArray(stream);
		}
		finally
		{
			// The wrapped stream is disposed even when parsing throws.
			if (stream != null)
			{
				((IDisposable)stream).Dispose();
			}
		}
		return result;
	}

	public static string GetResourceName()
	{
		char[] chars = "7\u0007!\u0015".ToCharArray();
		for (int i = chars.Length - 1; i >= 0; i--)
		{
			// Each character is XORed with a fixed key to rebuild the manifest resource name.
			chars[i] = (char)(chars[i] ^ 116);
		}
		return new string(chars);
	}
}
