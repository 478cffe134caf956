/*
 * Describes one inlay hint for the Monaco editor: a position, a label held as object (a string or
 * JSON elements), an optional kind and tooltip, and two padding flags. All properties are
 * init-only, so they cannot be reassigned after the object initializer; Clone builds a new hint
 * with the same six values. Label, Kind and Tooltip are left out of the JSON when null. The
 * padding flags are bool?, whose default is null, so an explicit false is still written. Equality
 * compares all six members, and == and != route through object.Equals, which handles null operands
 * first.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Inlay Hint information.
/// </summary>
public sealed class InlayHint : IEquatable<InlayHint>
{
    /// <summary>
    /// The position of this hint.
    /// </summary>
    [JsonPropertyName("position")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public MonacoPosition Position { get; init; }

    /// <summary>
    /// The label of this hint. A human readable string or an array of <see cref="JsonElement"/>.
    /// </summary>
    [JsonPropertyName("label")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public object Label { get; init; }

    /// <summary>
    /// The kind of this hint. Defaults to <see cref="InlayHintKind.Type"/>.
    /// </summary>
    [JsonPropertyName("kind")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public InlayHintKind? Kind { get; init; }

    /// <summary>
    /// The tooltip text when you hover over this item.
    /// </summary>
    [JsonPropertyName("tooltip")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public MarkdownString Tooltip { get; init; }

    /// <summary>
    /// Render padding before the hint.
    /// </summary>
    [JsonPropertyName("paddingLeft")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? PaddingLeft { get; init; }

    /// <summary>
    /// Render padding after the hint.
    /// </summary>
    [JsonPropertyName("paddingRight")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? PaddingRight { get; init; }

    /// <inheritdoc />
    public override string ToString()
    {
        return
            $"{nameof(Position)}: {Position}, {nameof(Label)}: {Label}, {nameof(Kind)}: {Kind}, {nameof(Tooltip)}: {Tooltip}, {nameof(PaddingLeft)}: {PaddingLeft}, {nameof(PaddingRight)}: {PaddingRight}";
    }

    /// <inheritdoc />
    public static bool operator !=(InlayHint left, InlayHint right)
    {
        // object.Equals returns true for two nulls and false for one null; otherwise it calls the
        // overridden Equals(object).
        return !Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator ==(InlayHint left, InlayHint right)
    {
        return Equals(left, right);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        unchecked
        {
            // Starts at 17 and folds in each member as hash * 31 + memberHash, so order matters;
            // for example, a Position hashing to 5 gives 17 * 31 + 5 = 532 before the label is
            // added.
            var hashCode = 17;
            hashCode = hashCode * 31 + Position.GetHashCode();
            hashCode = hashCode * 31 + Label?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + Kind?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + Tooltip?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + PaddingLeft?.GetHashCode() ?? 0;
            hashCode = hashCode * 31 + PaddingRight?.GetHashCode() ?? 0;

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

        // Compares exact runtime types; because the class is sealed, only another InlayHint gets
        // through.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((InlayHint)obj);
    }

    /// <inheritdoc />
    public bool Equals(InlayHint other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        // Label is compared with Equals(object, object), so two string labels match by content and
        // a null label matches only another null label.
        return Position.Equals(other.Position)
               && Equals(Label, other.Label)
               && Equals(Kind, other.Kind)
               && Equals(Tooltip, other.Tooltip)
               && Equals(PaddingLeft, other.PaddingLeft)
               && Equals(PaddingRight, other.PaddingRight);
    }

    /// <summary>
    /// This is a plain method, not an override, and it returns a new instance holding the same six
    /// values.
    /// </summary>
    public InlayHint Clone()
    {
        return new InlayHint
        {
            Position = Position,
            Label = Label,
            Kind = Kind,
            Tooltip = Tooltip,
            PaddingLeft = PaddingLeft,
            PaddingRight = PaddingRight
        };
    }
}
