/*
 * Describes a byte sequence to search for in memory, with an optional per-byte mask in which true
 * marks a wildcard position; a null mask means every byte must match. Factories validate their
 * inputs and build the pattern from raw bytes, from bytes plus an 'x' mask string, from a hex
 * string with a hex mask, or from a single template string that yields both bytes and mask.
 * Equality and hashing use Name, Bytes, Mask and StartOffset, so patterns can serve as dictionary
 * keys for search results.
 */
using System;
using System.Linq;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Memory.Scaffolding;

public sealed class BytePattern : IBytePattern, IEquatable<BytePattern>
{
    public string Name { get; init; }

    public byte[] Bytes { get; private set; }

    public bool[] Mask { get; private set; }

    /// <summary>
    /// Inverse of the character mask accepted by FromMaskedPattern: a required byte prints 'x' and
    /// a wildcard prints '.', so the mask "xx.x" round-trips unchanged. A null mask prints an empty
    /// string.
    /// </summary>
    public string MaskAsString => Mask is null ? "" : string.Join("", Mask.Select(x => x ? '.' : 'x'));

    public int StartOffset { get; init; }

    public int PatternOffset { get; private set; }

    public string Template { get; private set; }

    /// <summary>
    /// No mask is set, so matching compares every byte exactly.
    /// </summary>
    public static BytePattern FromPattern(byte[] pattern, string name = null, int startOffset = 0, int patternOffset = 0)
    {
        if (pattern is null)
        {
            throw new ArgumentNullException(nameof(pattern));
        }
        if (pattern.Length <= 0)
        {
            throw new ArgumentNullException($"{nameof(pattern)} must have non-zero lenght");
        }

        return new BytePattern()
        {
            Name = name,
            Bytes = pattern,
            StartOffset = startOffset,
            PatternOffset = patternOffset,
        };
    }

    /// <summary>
    /// Any mask character other than 'x' becomes a wildcard. For example, "x?x" with three bytes
    /// requires bytes 0 and 2 to match and ignores byte 1.
    /// </summary>
    public static BytePattern FromMaskedPattern(byte[] pattern, string mask, string name = null, int startOffset = 0, int patternOffset = 0)
    {
        if (pattern is null)
        {
            throw new ArgumentNullException(nameof(pattern));
        }
        if (pattern.Length <= 0)
        {
            throw new ArgumentNullException($"{nameof(pattern)} must have non-zero lenght");
        }
        if (mask is null)
        {
            throw new ArgumentNullException(nameof(mask));
        }
        if (pattern.Length != mask.Length)
        {
            throw new TordaLorException($"Different lengths of mask:{mask.Length} and pattern:{pattern.Length}");
        }

        return new BytePattern()
        {
            Name = name,
            Bytes = pattern,
            Mask = mask.Select(x => x != 'x').ToArray(),
            StartOffset = startOffset,
            PatternOffset = patternOffset,
        };
    }

    /// <summary>
    /// Both strings are parsed by MemoryUtils helpers, after checking that they have the same
    /// length and that the length is even.
    /// </summary>
    public static BytePattern FromMaskedPattern(string pattern, string mask, string name = null, int startOffset = 0, int patternOffset = 0)
    {
        if (pattern is null)
        {
            throw new ArgumentNullException(nameof(pattern));
        }
        if (pattern.Length <= 0)
        {
            throw new ArgumentNullException($"{nameof(pattern)} must have non-zero lenght");
        }
        if (mask is null)
        {
            throw new ArgumentNullException(nameof(mask));
        }
        if (pattern.Length != mask.Length)
        {
            throw new TordaLorException($"Different lengths of mask:{mask.Length} and pattern:{pattern.Length}");
        }
        if (mask.Length%2 != 0)
        {
            throw new TordaLorException($"Length of mask {mask} must be even because it is stringified byte array");
        }

        return new BytePattern()
        {
            Name = name,
            Bytes = MemoryUtils.ParseHexBytes(pattern),
            Mask = MemoryUtils.ParseHexMask(mask),
            StartOffset = startOffset,
            PatternOffset = patternOffset,
            
        };
    }

    /// <summary>
    /// Bytes and mask are both parsed from the same template, which is kept for ToString;
    /// PatternOffset stays 0.
    /// </summary>
    public static BytePattern FromTemplate(string template, string name = null, int startOffset = 0)
    {
        if (template is null)
        {
            throw new ArgumentNullException(nameof(template));
        }
        if (template.Length <= 0)
        {
            throw new ArgumentNullException($"{nameof(template)} must have non-zero lenght");
        }
        if (template.Length%2 != 0)
        {
            throw new ArgumentNullException($"{nameof(template)} length must be even because of stringified byte array");
        }
        var pattern = MemoryUtils.ParseHexBytes(template);
        var mask = MemoryUtils.ParseHexMask(template);

        return new BytePattern()
        {
            Name = name,
            Bytes = pattern,
            Mask = mask,
            StartOffset = startOffset,
            Template = template,
        };
    }

    public bool Equals(BytePattern other)
    {
        if (ReferenceEquals(null, other)) return false;
        if (ReferenceEquals(this, other)) return true;
        // PatternOffset and Template are not compared. AsSpan on a null Mask gives an empty span,
        // so a null mask equals an empty one.
        return string.Equals(Name, other.Name) && Bytes.AsSpan().SequenceEqual(other.Bytes) && Mask.AsSpan().SequenceEqual(other.Mask) && StartOffset == other.StartOffset;
    }

    /// <summary>
    /// Shows the template if one is present, otherwise the hex bytes. It then adds PatternOffset in
    /// parentheses and +StartOffset, each only when positive, and adds the mask only when there is
    /// no template.
    /// </summary>
    public override string ToString()
    {
        if (Template != null)
        {
            return $"P:{Template}{(PatternOffset > 0 ? $" ({PatternOffset})" : "")}{(StartOffset > 0 ? $" +{StartOffset}" : "")}";
        }
        if (Mask == null)
        {
            return $"P:{Bytes.Join(x => $"{x:X2}")}{(PatternOffset > 0 ? $" ({PatternOffset})" : "")}{(StartOffset > 0 ? $" +{StartOffset}" : "")}";
        }
        return $"P:{Bytes.Join(x => $"{x:X2}")}{(PatternOffset > 0 ? $" ({PatternOffset})" : "")}{(StartOffset > 0 ? $" +{StartOffset}" : "")} M:{MaskAsString}";
    }

    public override int GetHashCode()
    {
        // Mixes Name, Bytes, Mask and StartOffset, multiplying by 397 between steps; unchecked
        // lets the products wrap instead of throwing in a checked build.
        unchecked
        {
            var hashCode = (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Bytes != null ? Bytes.GetSequenceHashCode() : 0);
            hashCode = (hashCode*397) ^ (Mask != null ? Mask.GetSequenceHashCode() : 0);
            hashCode = (hashCode*397) ^ StartOffset.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Static object.Equals handles null on either side before it calls the Equals override.
    /// </summary>
    public static bool operator !=(BytePattern left, BytePattern right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(BytePattern left, BytePattern right)
    {
        return Equals(left, right);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact runtime type before the typed comparison.
        return obj.GetType() == GetType() &&  Equals(obj as BytePattern);
    }
}
