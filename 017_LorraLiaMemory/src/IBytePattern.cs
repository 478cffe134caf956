namespace LorraLia.Memory;

/// <summary>
/// Bytes to search for. A true Mask entry marks a position skipped during matching; a null Mask means
/// every byte must match.
/// </summary>
public interface IBytePattern
{
    string Name { get; }

    byte[] Bytes { get; }

    bool[] Mask { get; }

    string MaskAsString { get; }

    string Template { get; }

    int StartOffset { get; }

    int PatternOffset { get; }
}
