using System;
using System.IO;
using System.Resources;
using System.Reflection;

internal sealed class ArrayResources
{
	private delegate string TextDecoder();

	private sealed class ArrayTable
	{
		private static readonly TextDecoder nameDecoder;

		public static readonly ArrayTable Instance;

		internal int[] intValues;

		internal long[] longValues;

		internal float[] singleValues;

		internal double[] doubleValues;

		/// <summary>
		/// The table is built once, when it is first used, and a load failure makes every later
		/// call fail too.
		/// </summary>
		static ArrayTable()
		{
			nameDecoder = DecodeText;
			Instance = new ArrayTable();
		}

		private ArrayTable()
		{
			MemoryStream input = AesStreamDecryptor.DecryptStream(typeof(ArrayTable).GetTypeInfo().Assembly.GetManifestResourceStream(nameDecoder()));
			LoadValues(input);
		}

		private void LoadValues(Stream input)
		{
			BinaryReader binaryReader = new BinaryReader(input);
			// Each section starts with an XOR-masked count, and a count of zero or less leaves
			// that array null.
			int i = binaryReader.ReadInt32() ^ 1152751921;
			if (i > 0)
			{
				intValues = new int[i];
				while (--i >= 0)
				{
					// Elements are filled from the last index down, so the stream holds them in
					// reverse order.
					intValues[i] = binaryReader.ReadInt32() ^ 1321941729;
				}
			}
			i = binaryReader.ReadInt32() ^ 1861197274;
			if (i > 0)
			{
				longValues = new long[i];
				while (--i >= 0)
				{
					// The int mask widens to a long, so only the low 32 bits of each value are
					// unmasked.
					longValues[i] = binaryReader.ReadInt64() ^ 790897108;
				}
			}
			i = binaryReader.ReadInt32() ^ 1592540320;
			if (i > 0)
			{
				singleValues = new float[i];
				while (--i >= 0)
				{
					singleValues[i] = binaryReader.ReadSingle();
				}
			}
			i = binaryReader.ReadInt32() ^ 437575508;
			if (i > 0)
			{
				doubleValues = new double[i];
				while (--i >= 0)
				{
					doubleValues[i] = binaryReader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(MemoryStream input)
		{
			BinaryReader binaryReader = new BinaryReader((Stream)input);
			string text = binaryReader.ReadString();
			int num = binaryReader.ReadInt32() ^ 1015011460;
			byte kind = binaryReader.ReadByte();
			// Resolving with throwOnError true makes an unknown type name fail before any element
			// is read.
			Type type = Type.GetType(text, true);
			byte[] array = null;
			Array array2 = null;
			switch (kind)
			{
			case 1:
				array = new byte[num];
				// Read may return fewer bytes than asked, and the rest of the array stays zero.
				binaryReader.Read(array, 0, num);
				return array;
			case 2:
				return binaryReader.ReadChars(num);
			// Kinds 3 to 13 go to FillArray, and any other kind throws InvalidOperationException
			// there.
			default:
				array2 = Array.CreateInstance(type, num);
				FillArray(kind, array2, num, binaryReader);
				return array2;
			}
		}

		private static void FillArray(byte kind, Array target, int count, BinaryReader reader)
		{
			for (int i = 0; i < count; i++)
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
				// SetValue throws when the boxed value does not match the element type named in
				// the header.
				target.SetValue(value, i);
			}
		}
	}

	/// <summary>
	/// Indexing a section whose count was zero or less throws NullReferenceException, not
	/// IndexOutOfRange.
	/// </summary>
	public static int GetInt32(int index)
	{
		return ArrayTable.Instance.intValues[index];
	}

	public static long GetInt64(int index)
	{
		return ArrayTable.Instance.longValues[index];
	}

	public static float GetSingle(int index)
	{
		return ArrayTable.Instance.singleValues[index];
	}

	public static double GetDouble(int index)
	{
		return ArrayTable.Instance.doubleValues[index];
	}

	/// <summary>
	/// The returned array has already been read, so disposing the stream afterwards leaves it
	/// intact.
	/// </summary>
	public static Array DeserializeArray(byte[] data)
	{
		MemoryStream memoryStream = AesStreamDecryptor.DecryptStream(new MemoryStream(data));
		try
		{
			return ArrayTable.ReadArray(memoryStream);
		}
		finally
		{
			if (memoryStream != null)
			{
				((IDisposable)memoryStream).Dispose();
			}
		}
	}

	public static string DecodeText()
	{
		char[] array = "éûýÜ".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] = (char)(array[num] ^ 0x9A);
		}
		return new string(array);
	}
}
