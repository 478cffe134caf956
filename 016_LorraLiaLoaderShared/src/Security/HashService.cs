/*
 * SHA-512 hashing of bytes and UTF-8 strings into hex text, plus case normalizing of hex tokens.
 * HashString and ComputeSha512Hex emit Hex.ToHexString output. LegacyHashString emits the same
 * digest through FormatHex, and EnforceHashString round-trips hex input through FormatHex. One
 * SHA512 instance is reused by all calls.
 */
using LorraLia.Loader.Shared.Api;
using log4net;
using Org.BouncyCastle.Utilities.Encoders;
using TordaLor;
using TordaLor.Scaffolding;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Security
{
    internal sealed class HashService : DisposableReactiveObjectWithLogger, IHashService
    {
        private readonly SHA512 hashAlgo = SHA512.Create();

        [Obsolete("Incorrect implementation")]
        private static string FormatHex(
            byte[] inputBytes)
        {
            // Writes two uppercase digits per byte: {0x0A, 0xFF} becomes "0AFF".
            return string.Join("", inputBytes.Select(x => x.ToString("X2")));
        }

        public string ComputeSha512Hex(byte[] inputBytes)
        {
            Guard.ArgumentNotNull(inputBytes, nameof(inputBytes));
            // BouncyCastle's Hex.ToHexString writes lowercase, so this method and LegacyHashString
            // give the same digest in different letter case.
            return Hex.ToHexString(hashAlgo.ComputeHash(inputBytes));
        }

        public string HashString(string inputString)
        {
            Guard.ArgumentNotNull(inputString, nameof(inputString));
            var bytes = Encoding.UTF8.GetBytes(inputString);
            return ComputeSha512Hex(bytes);
        }
        
        [Obsolete("This method was used in < 1.2.3033 and is no longer supported, should be removed asap")]
        public string LegacyHashString(
            string inputString)
        {
            Guard.ArgumentNotNull(inputString, nameof(inputString));
            var bytes = Encoding.UTF8.GetBytes(inputString);
            return FormatHex(hashAlgo.ComputeHash(bytes));
        }

        public string EnforceHashString(string md5Str)
        {
            try
            {
                // Decoding and re-encoding only changes case: "ab0f" becomes "AB0F".
                var inputBytes = Hex.Decode(md5Str);
                return FormatHex(inputBytes);
            }
            catch (Exception e)
            {
                // Any decode failure is logged as a warning, and the input is returned unchanged.
                Log.Warn("AuthToken can't be decoded into HEX, leaving original value", e);
                return md5Str;
            }
        }
    }
}
