using System;
using System.Globalization;

namespace LorraLia.Memory.Scaffolding;

public static partial class MemoryUtils
{
    /// <summary>
    /// Two hex characters per byte, e.g. "488B05" gives 48 8B 05; a pair holding '?' (a wildcard such as
    /// "??") gives 0.
    /// </summary>
    public static byte[] ParseHexBytes(string hex)
    {
        var result = new byte[hex.Length / 2];
        for (var idx = 0; idx < result.Length; idx++)
        {
            var pair = hex.AsSpan(idx * 2, 2);
            result[idx] = pair.Contains('?') ? (byte)0 : byte.Parse(pair, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        return result;
    }

    /// <summary>
    /// One entry per two characters: true (skipped when matching) where the pair holds '?', e.g.
    /// "48??05" gives false, true, false.
    /// </summary>
    public static bool[] ParseHexMask(string hex)
    {
        var result = new bool[hex.Length / 2];
        for (var idx = 0; idx < result.Length; idx++)
        {
            result[idx] = hex.AsSpan(idx * 2, 2).Contains('?');
        }

        return result;
    }
}
