using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
	public static string Lookup(int id)
	{
		return ResourceStrings.StringTable.Instance.GetString(id);
	}
	public static string Decrypt(int id)
	{
		char[] array = "ľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľľĸľľľľĪľľĬľľľľľľľľłīĸľľľľľľľľľľľňľľĢīľĪłĭįĩłīġĸīļłŀľŋłŀłĶĭňŁįĸĭīłŀłňłīŉīĩłŀĸłĭłŃŀĶłŀľĭīňīľĭĽľŁňŇłŀŀňīĶĭĭĶīňľĴĨķŅĨĹĻľĨł".ToCharArray();
		int num = array.Length;
		while ((num = num - (165850973 ^ 165850972)) >= ((91128486 + 40995087 ^ -554463402) - -653032221 >> 3))
		{
			array[num] = (char)(array[num] ^ unchecked(-~85) ^ id);
		}
		return new string(array);
	}
	private sealed class StringTable
	{
		private static readonly ResourceStrings.StringResolver resolver;

		public static readonly ResourceStrings.StringTable Instance;

		private Dictionary<int, string> strings;

		static StringTable()
		{
			ResourceStrings.StringTable.resolver = new ResourceStrings.StringResolver(Decrypt);
			ResourceStrings.StringTable.Instance = new ResourceStrings.StringTable();
		}

		private StringTable()
		{
			Stream stream = PayloadDecryptor.DecryptPayload(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceStrings.StringTable.resolver(~(-603816680 >> 1) - 301908339)));
			this.strings = new Dictionary<int, string>();
			BinaryReader binaryReader = new BinaryReader(stream);
			long num = stream.Length;
			while (stream.Position < num)
			{
				this.strings.Add(unchecked((int)stream.Position + -(214537853 - 568799996 + 354262124) ^ ~-(-(-1566921704) >> 3) - 195858771), binaryReader.ReadString());
			}
		}

		public string GetString(int id)
		{
			return this.strings[id];
		}
	}

	private delegate string StringResolver(int id);
}
