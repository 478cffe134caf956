namespace LorraLia.Memory;

/// <summary>
/// A window of MemorySize bytes that starts at BaseAddress.
/// </summary>
public interface IMemorySpan
{
    long BaseAddress { get; }

    int MemorySize { get; }
}
