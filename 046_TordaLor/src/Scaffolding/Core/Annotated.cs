namespace TordaLor.Scaffolding;

/// <summary>
/// A value with a note on where it came from or why it is what it is.
/// </summary>
public sealed record Annotated<T>
{
    public Annotated(T value, object annotation = null)
    {
        Value = value;
        Annotation = annotation?.ToString();
    }

    public T Value { get; }

    public string Annotation { get; }

    public override string ToString() => string.IsNullOrEmpty(Annotation) ? $"{Value}" : $"{Value} ({Annotation})";
}
