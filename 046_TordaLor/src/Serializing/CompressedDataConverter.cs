using System;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;

namespace TordaLor.Serializing;

/// <summary>
/// Stores a byte array compressed (gzip) as base64, so large binary settings such as sounds take less room in the
/// JSON; reading decompresses them again.
/// </summary>
public sealed class CompressedDataConverter : JsonConverter<byte[]>
{
    public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        using var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
        {
            gzip.Write(value, 0, value.Length);
        }

        writer.WriteValue(Convert.ToBase64String(output.ToArray()));
    }

    public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null || reader.Value is not string text)
        {
            return null;
        }

        using var input = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress);
        using var output = new MemoryStream();
        input.CopyTo(output);
        return output.ToArray();
    }
}
