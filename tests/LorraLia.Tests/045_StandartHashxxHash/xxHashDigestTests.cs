using System.Linq;
using System.Text;
using Standart.Hash.xxHash;
using Xunit;

namespace LorraLia.Tests.StandartHashxxHash
{
    public class xxHashDigestTests
    {
        // Expected digests printed by xxhsum 0.8.1 (-H0, -H1, -H3, -H2) for the same bytes.
        [Theory]
        [InlineData("xxHash32", false, "c4ab7771")]
        [InlineData("xxHash32", true, "75a766d5")]
        [InlineData("xxHash64", false, "7f173f227ffd7db2")]
        [InlineData("xxHash64", true, "4f1d6de0165b155a")]
        [InlineData("xxHash3", false, "19ebaab5535975b6")]
        [InlineData("xxHash3", true, "d44052f5a3485425")]
        [InlineData("xxHash128", false, "8b5e24dd3686000de580f57537d47ff7")]
        [InlineData("xxHash128", true, "a699035354fc0bebd44052f5a3485425")]
        public void FacadeMatchesReferenceDigest(string algorithm, bool longInput, string expected)
        {
            // 12 bytes fit in no stripe; 300 bytes exceed the 16/32-byte stripes of XXH32/XXH64 and the
            // 240 bytes after which XXH3 switches to its long loop.
            var data = longInput
                ? Enumerable.Range(0, 300).Select(i => (byte)i).ToArray()
                : Encoding.ASCII.GetBytes("Hello world!");

            string actual;
            switch (algorithm)
            {
                case "xxHash32":
                    actual = xxHash32.ComputeHash(data, data.Length).ToString("x8");
                    break;
                case "xxHash64":
                    actual = xxHash64.ComputeHash(data, data.Length).ToString("x16");
                    break;
                case "xxHash3":
                    actual = xxHash3.ComputeHash(data, data.Length).ToString("x16");
                    break;
                default:
                    var hash = xxHash128.ComputeHash(data, data.Length);
                    actual = hash.high64.ToString("x16") + hash.low64.ToString("x16");
                    break;
            }

            Assert.Equal(expected, actual);
        }
    }
}
