/*
 * Reads every string from an embedded resource once, on first request, and returns it by integer
 * key. The resource name is decoded with key 0, and each entry's key comes from its stream
 * position.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources {
  public static string GetString(int key) {
    return StringTable.Instance.Get(key);
  }
  public static string DecodeResourceName(int key) {
    char[] chars = "îöÎÓ".ToCharArray();
    int index = chars.Length;
    while (--index >= 0) {
      // XOR with 157 and the key undoes itself, so a second pass with the same key restores the
      // input.
      chars[index] = (char)(chars[index] ^ 157 ^ key);
    }
    return new string(chars);
  }
  private sealed class StringTable {
    private static readonly ResourceNameDecoder nameDecoder;
    public static readonly StringTable Instance;
    private Dictionary<int, string> strings;
    static StringTable() {
      nameDecoder = new ResourceNameDecoder(DecodeResourceName);
      Instance = new StringTable();
    }
    private StringTable() {
      Stream stream = StreamDecryptor.Decrypt(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameDecoder.Invoke(0)));
      long length = stream.Length;
      BinaryReader reader = new BinaryReader(stream);
      strings = new Dictionary<int, string>();
      while (stream.Position < length) {
        // Key is the entry's start position plus 56, XORed with 32304, so position 0 gets 32264;
        // positions rise, so keys never repeat.
        strings.Add(((int)stream.Position + 56) ^ 32304, reader.ReadString());
      }
    }
    public string Get(int key) {
      // An unknown key throws KeyNotFoundException.
      return strings[key];
    }
  }
  private delegate string ResourceNameDecoder(int key);
}
