/*
 * Holds a needle, a haystack and a match-case value as one immutable, generically typed object
 * with value equality. Equals and GetHashCode read the three backing fields in the same order, and
 * ToString formats them through a resource string fetched by key.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TextSearchCriteria<TNeedle, THaystack, TMatchCase>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TNeedle needleValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly THaystack haystackValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TMatchCase matchCaseValue;
    /// <summary>
    /// The public members are the lowercase needle, haystack and matchCase properties, while the
    /// stored data lives in the fields ending in Value. Code in this class reads the fields
    /// directly.
    /// </summary>
    public TNeedle needle
    {
        get
        {
            return needleValue;
        }
    }

    public THaystack haystack
    {
        get
        {
            return haystackValue;
        }
    }

    public TMatchCase matchCase
    {
        get
        {
            return matchCaseValue;
        }
    }

    [DebuggerHidden]
    public TextSearchCriteria(TNeedle needle, THaystack haystack, TMatchCase matchCase)
    {
        needleValue = needle;
        haystackValue = haystack;
        matchCaseValue = matchCase;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        TextSearchCriteria<TNeedle, THaystack, TMatchCase> other = obj as TextSearchCriteria<TNeedle, THaystack, TMatchCase>;
        if (this == other)
        {
            return true;
        }

        if (other != null && EqualityComparer<TNeedle>.Default.Equals(needleValue, other.needleValue) && EqualityComparer<THaystack>.Default.Equals(haystackValue, other.haystackValue))
        {
            return EqualityComparer<TMatchCase>.Default.Equals(matchCaseValue, other.matchCaseValue);
        }

        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        return ((unchecked(2003348288 * -1521134295) + EqualityComparer<TNeedle>.Default.GetHashCode(needleValue)) * -1521134295 + EqualityComparer<THaystack>.Default.GetHashCode(haystackValue)) * -1521134295 + EqualityComparer<TMatchCase>.Default.GetHashCode(matchCaseValue);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string result = ResourceStrings.GetString(28872);
        // Null fields are passed as null rather than having ToString called on them, and
        // string.Format then prints them as empty text.
        object[] args = new object[3] { needleValue != null ? needleValue.ToString() : null, haystackValue != null ? haystackValue.ToString() : null, matchCaseValue != null ? matchCaseValue.ToString() : null };
        return string.Format(null, result, args);
    }
}
