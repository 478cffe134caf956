/*
 * Byte pattern whose bytes represent text and are printed back as ASCII. Its template is always
 * null and both offsets are always 0, so searches use its Bytes and Mask as they are.
 */
using System;
using System.Linq;
using System.Text;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Memory.Scaffolding;

public sealed partial class StringPattern : IBytePattern, IEquatable<StringPattern>
{
    public string Name { get; }
    public byte[] Bytes { get; }
    public bool[] Mask { get; }

    public string MaskAsString => Mask is null ? "" : string.Join("", Mask.Select(x => x ? '.' : 'x'));

    public string Template => null;

    public int StartOffset => 0;

    public int PatternOffset => 0;

    public override string ToString()
    {
        return $"P:{Encoding.ASCII.GetString(Bytes)}";
    }

    public static bool operator !=(StringPattern left, StringPattern right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(StringPattern left, StringPattern right)
    {
        return Equals(left, right);
    }

    /// <summary>
    /// Hashes Name, Bytes and the two offsets; leaving Mask out still keeps equal patterns hashing
    /// alike.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var result = (Name is null ? 0 : Name.GetHashCode());
            result = (result * 397) ^ (Bytes is null ? 0 : Bytes.GetSequenceHashCode());
            result = (result * 397) ^ StartOffset;
            result = (result * 397) ^ PatternOffset;
            return result;
        }
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((StringPattern) obj);
    }

    public bool Equals(StringPattern other)
    {
        if (ReferenceEquals(null, other)) return false;
        // A null mask compares equal to another null mask and, through AsSpan, also to an empty
        // one.
        return string.Equals(Name, other.Name)
               && (Bytes.AsSpan().SequenceEqual(other.Bytes.AsSpan()))
               && (Mask == null && other.Mask == null || Mask.AsSpan().SequenceEqual(other.Mask.AsSpan()))
               && StartOffset == other.StartOffset
               && PatternOffset == other.PatternOffset;
    }
}
