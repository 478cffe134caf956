/*
 * Wraps a window match expression string as an immutable value with ordinal string equality and
 * implicit conversions to and from string; JSON stores it under the name Title.
 */
using System;
using Newtonsoft.Json;

namespace LorraLia.Shared.Services;

public readonly struct WindowMatchExpression : IEquatable<WindowMatchExpression>
{
    public static readonly WindowMatchExpression Empty = new();

    [JsonIgnore]
    public bool IsEmpty => string.IsNullOrWhiteSpace(Expression);

    [JsonProperty("Title")]
    public string Expression { get; init; } = "";

    public WindowMatchExpression(string expression) => Expression = expression;

    /// <summary>
    /// Declaring this constructor makes new() run the initializer, so Empty holds an empty string;
    /// default(WindowMatchExpression) still holds null, which the ?? fallbacks cover.
    /// </summary>
    public WindowMatchExpression()
    {
    }

    /// <summary>
    /// Whitespace-only input maps to Empty, so "  " converts to a value equal to Empty, whereas the
    /// string constructor keeps "  " unequal to Empty even though IsEmpty is true.
    /// </summary>
    public static WindowMatchExpression FromExpression(string matchExpression) =>
        string.IsNullOrWhiteSpace(matchExpression) ? Empty : new(matchExpression);
    
    public static implicit operator string(WindowMatchExpression source) => source.Expression ?? "";
    public static implicit operator WindowMatchExpression(string expression) => FromExpression(expression);

    public override string ToString() => Expression;
    public static bool operator !=(WindowMatchExpression left, WindowMatchExpression right) => !(left == right);

    public static bool operator ==(WindowMatchExpression left, WindowMatchExpression right) => left.Equals(right);

    public override int GetHashCode() => Expression?.GetHashCode() ?? 0;

    public override bool Equals(object obj) => obj is WindowMatchExpression other && Equals(other);

    public bool Equals(WindowMatchExpression other)
    {
        return Expression == other.Expression;
    }
}
