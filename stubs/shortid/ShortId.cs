// Stand-in for the unserved 'shortid' package (ShortId.Generate / SetCharacters), written from its callers.
using System;
using System.Linq;
using System.Security.Cryptography;
using shortid.Configuration;

namespace shortid;

/// <summary>
/// Generates short random ids from an alphabet: the characters set with SetCharacters, plus the
/// digits and the special characters "-_" when the options ask for them.
/// </summary>
public static class ShortId
{
    private const string DefaultCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const string Numbers = "0123456789";
    private const string Specials = "-_";

    private static readonly object Gate = new();
    private static string characters = DefaultCharacters;

    /// <summary>
    /// Replaces the base alphabet for every later call in the process; duplicates and whitespace are dropped.
    /// </summary>
    public static void SetCharacters(string alphabet)
    {
        if (string.IsNullOrWhiteSpace(alphabet))
        {
            throw new ArgumentException("The alphabet must contain characters", nameof(alphabet));
        }

        var distinct = new string(alphabet.Where(x => !char.IsWhiteSpace(x)).Distinct().ToArray());
        lock (Gate)
        {
            characters = distinct;
        }
    }

    /// <summary>
    /// Random id of options.Length characters drawn from the alphabet.
    /// </summary>
    public static string Generate(GenerationOptions options = null)
    {
        options ??= new GenerationOptions();
        if (options.Length <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(options), options.Length, "Length must be positive");
        }

        string baseCharacters;
        lock (Gate)
        {
            baseCharacters = characters;
        }

        var pool = baseCharacters;
        if (options.UseNumbers)
        {
            pool += Numbers;
        }

        if (options.UseSpecialCharacters)
        {
            pool += Specials;
        }

        pool = new string(pool.Distinct().ToArray());
        var result = new char[options.Length];
        for (var i = 0; i < result.Length; i++)
        {
            result[i] = pool[RandomNumberGenerator.GetInt32(pool.Length)];
        }

        return new string(result);
    }
}
