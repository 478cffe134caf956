using System.Security.Cryptography;

internal sealed class XorCryptoAlgorithm : SymmetricAlgorithm, ICryptoTransform
{
    public XorCryptoAlgorithm()
    {
        LegalKeySizesValue = new[] { new KeySizes(128, 128, 0) };
        KeySize = 128;
        LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
        BlockSize = 128;
    }

    public bool CanReuseTransform => true;

    public bool CanTransformMultipleBlocks => true;

    public int InputBlockSize => 16;

    public int OutputBlockSize => 16;

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    public override void GenerateIV()
    {
        var iv = new byte[16];
        RandomNumberGenerator.Fill(iv);
        IV = iv;
    }

    public override void GenerateKey()
    {
        var key = new byte[16];
        RandomNumberGenerator.Fill(key);
        Key = key;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        var key = Key;
        var iv = IV;
        for (var i = 0; i < inputCount; i++)
        {
            var index = iv[i % iv.Length];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ key[index % key.Length]);
        }

        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        var result = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, result, 0);
        return result;
    }
}
