using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Reads a stream laid out as two flags, a ushort header length, the masked header, a 4-byte mask,
/// then the payload.
/// </summary>
internal sealed class AesStreamDecryptor
{
    public static MemoryStream DecryptStream(Stream input)
    {
        var reader = new BinaryReader(input);
        var aes = Aes.Create();
        var isEncrypted = reader.ReadBoolean();
        var isCompressed = reader.ReadBoolean();
        int headerLength = reader.ReadUInt16();
        var header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        var mask = new byte[4];
        reader.Read(mask, 0, 4);
        for (var i = 0; i < headerLength; i++)
        {
            // Each header byte is XORed with the mask byte at i % 4, so the 4-byte mask repeats;
            // byte 5 uses mask[1].
            header[i] = (byte)(header[i] ^ mask[i % 4]);
        }

        var headerReader = new BinaryReader(new MemoryStream(header, false));
        // The leading string and flag are read only to reach the IV and key behind them.
        headerReader.ReadString();
        headerReader.ReadBoolean();
        int ivLength = headerReader.ReadByte();
        var iv = new byte[ivLength];
        headerReader.Read(iv, 0, ivLength);
        aes.IV = iv;
        int keyLength = headerReader.ReadByte();
        var key = new byte[keyLength];
        headerReader.Read(key, 0, keyLength);
        // AES accepts only 16, 24 or 32-byte keys; any other length throws here.
        aes.Key = key;

        var output = new MemoryStream();
        if (isEncrypted)
        {
            // The payload starts right after the mask, so the decryptor reads the rest of the
            // input in place.
            using var cryptoStream = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
            if (isCompressed)
            {
                CopyStream(cryptoStream, output);
            }
            else
            {
                CopyStream(cryptoStream, output);
            }
        }
        else
        {
            if (isCompressed)
            {
                CopyStream(input, output);
            }
            else
            {
                CopyStream(input, output);
            }
        }

        // Rewound so callers read from the start.
        output.Position = 0L;
        return output;
    }

    private static void CopyStream(Stream source, Stream target)
    {
        var buffer = new byte[4096];
        int bytesRead;
        while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            target.Write(buffer, 0, bytesRead);
        }
    }
}
