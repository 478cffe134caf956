namespace TordaLor.Scaffolding;

/// <summary>
/// A boolean together with the reason it has that value, e.g. why something is active or frozen.
/// </summary>
public sealed record AnnotatedBoolean
{
    public AnnotatedBoolean(bool value, object annotation = null)
    {
        Value = value;
        Annotation = annotation?.ToString();
    }

    public bool Value { get; }

    public string Annotation { get; }

    public bool IsEnabled => Value;

    public static implicit operator bool(AnnotatedBoolean value) => value is { Value: true };

    public static implicit operator AnnotatedBoolean(bool value) => new(value);

    public override string ToString() => string.IsNullOrEmpty(Annotation) ? $"{Value}" : $"{Value} ({Annotation})";
}
