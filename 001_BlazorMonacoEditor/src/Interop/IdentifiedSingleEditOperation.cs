/*
 * Edit operation that adds an Identifier to the inherited Range, Text and ForceMoveMarkers;
 * System.Text.Json leaves the identifier out of the JSON while it is null. The == and != operators
 * go through object.Equals, which settles null and same-reference cases before calling
 * Equals(object). That method checks the exact runtime type and hands off to the typed Equals,
 * which adds the identifier to the base comparison.
 */
using System;

// ReSharper disable once CheckNamespace
namespace BlazorMonacoEditor.Interop;

/// <summary>
/// A single edit operation, that has an identifier.
/// </summary>
public sealed class IdentifiedSingleEditOperation : SingleEditOperation, IEquatable<IdentifiedSingleEditOperation>
{
    /// <summary>
    /// Identifier of the operation, echoed back by the editor.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("identifier")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    public string Identifier { get; set; }

    /// <inheritdoc/>
    public override string ToString()
    {
        return
            $"{nameof(Range)}: {Range}, {nameof(Text)}: {Text}, {nameof(ForceMoveMarkers)}: {ForceMoveMarkers}";
    }

    /// <inheritdoc/>
    public static bool operator !=(IdentifiedSingleEditOperation left, IdentifiedSingleEditOperation right)
    {
        // object.Equals(left, right) returns true for two nulls and false when only one side is
        // null; otherwise it calls left.Equals(right).
        return !Equals(left, right);
    }

    /// <inheritdoc/>
    public static bool operator ==(IdentifiedSingleEditOperation left, IdentifiedSingleEditOperation right)
    {
        return Equals(left, right);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // unchecked lets the multiply-and-add wrap around on overflow instead of throwing in a
        // checked build.
        unchecked
        {
            var hashCode = 17;
            hashCode = hashCode * 31 + Identifier?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + Range?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + Text?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + ForceMoveMarkers?.GetHashCode() ?? 0;

            return hashCode;
        }
    }

    /// <inheritdoc/>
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

        // The class is sealed, so only IdentifiedSingleEditOperation instances pass; a plain
        // SingleEditOperation with the same values is unequal.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((IdentifiedSingleEditOperation)obj);
    }

    /// <inheritdoc/>
    public sealed override bool Equals(SingleEditOperation other) =>
        Equals(other as IdentifiedSingleEditOperation);

    /// <inheritdoc/>
    public bool Equals(IdentifiedSingleEditOperation other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // base.Equals covers the inherited edit values; Equals(object, object) treats two null
        // identifiers as equal and compares strings by content.
        return base.Equals(other) &&
               Equals(Identifier, other.Identifier);
    }

    /// <inheritdoc/>
    public override IdentifiedSingleEditOperation Clone()
    {
        // Each property is assigned into a new object, so setting a property on the copy does not
        // change this instance.
        return new IdentifiedSingleEditOperation
        {
            Identifier = Identifier,
            Range = Range,
            Text = Text,
            ForceMoveMarkers = ForceMoveMarkers
        };
    }
}
