using System;
using System.Collections.Generic;
using System.Security.Cryptography;


internal sealed class XorSymmetricAlgorithm : System.Security.Cryptography.SymmetricAlgorithm,
    System.Security.Cryptography.ICryptoTransform
{
    private global::System.Security.Cryptography.RandomNumberGenerator _random;

    public XorSymmetricAlgorithm()
    {
        _random = global::System.Security.Cryptography.RandomNumberGenerator.Create();

        LegalKeySizesValue = new global::System.Security.Cryptography.KeySizes[] {
            new global::System.Security.Cryptography.KeySizes(128, 128, 0)
        };
        KeySize = 128;
        LegalBlockSizesValue = new global::System.Security.Cryptography.KeySizes[] {
            new global::System.Security.Cryptography.KeySizes(128, 128, 0),
        };
        BlockSize = 128;
    }

    public override global::System.Security.Cryptography.ICryptoTransform CreateEncryptor(
        byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    public override global::System.Security.Cryptography.ICryptoTransform CreateDecryptor(
        byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(Key, 0);
        rgbIV.CopyTo(IV, 0);
        return this;
    }

    public override void GenerateIV()
    {
        var iv = new byte[16];
        _random.GetBytes(iv);
        IV = iv;
    }

    public override void GenerateKey()
    {
        var key = new byte[16];
        _random.GetBytes(key);
        Key = key;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        var keyLength = Key.Length;
        var ivLength = IV.Length;

        for (var i = 0; i < inputCount; i++) {
            var ivByte = IV[i % ivLength];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ Key[ivByte % keyLength]);
        }

        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        var output = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
        return output;
    }

    public bool CanReuseTransform => true;
    public bool CanTransformMultipleBlocks => true;

    public int InputBlockSize => 16;
    public int OutputBlockSize => 16;
}
