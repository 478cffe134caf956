/*
 * Holds three quick-suggestion settings, for other code, comments and strings, each as a
 * QuickSuggestionsValue. It supplies value equality, hashing, a readable string and cloning over
 * those three. == and != go through object.Equals into the typed Equals, and Clone returns a new
 * instance with the same three values.
 */
using System;
using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace BlazorMonacoEditor.Interop;

public sealed class InternalQuickSuggestionsOptions : IEquatable<InternalQuickSuggestionsOptions>
{
    /// <summary>
    /// With no JsonPropertyName, the JSON name is the property name "Other" unless serializer
    /// options apply a naming policy; the value is omitted when it equals its type's default.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public QuickSuggestionsValue Other { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public QuickSuggestionsValue Comments { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public QuickSuggestionsValue Strings { get; set; }

    /// <inheritdoc />
    public override string ToString()
    {
        return $"{nameof(Other)}: {Other}, {nameof(Comments)}: {Comments}, {nameof(Strings)}: {Strings}";
    }

    /// <inheritdoc />
    public static bool operator !=(InternalQuickSuggestionsOptions left, InternalQuickSuggestionsOptions right)
    {
        return !Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator ==(InternalQuickSuggestionsOptions left, InternalQuickSuggestionsOptions right)
    {
        return Equals(left, right);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        unchecked
        {
            // The running value is hash * 31 + next; if all three hashes are 0 the result is 17 *
            // 31 * 31 * 31 = 506447, and unchecked lets larger values wrap around.
            var hashCode = 17;
            hashCode = hashCode * 31 + Other.GetHashCode();
            hashCode = hashCode * 31 + Comments.GetHashCode();
            hashCode = hashCode * 31 + Strings.GetHashCode();

            return hashCode;
        }
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((InternalQuickSuggestionsOptions)obj);
    }

    /// <inheritdoc />
    public bool Equals(InternalQuickSuggestionsOptions other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        // == on QuickSuggestionsValue uses that type's own operator, or reference comparison if it
        // is a class that defines none.
        return Other == other.Other
               && Comments == other.Comments
               && Strings == other.Strings;
    }

    public InternalQuickSuggestionsOptions Clone()
    {
        return new InternalQuickSuggestionsOptions
        {
            Other = Other,
            Comments = Comments,
            Strings = Strings
        };
    }
}
