namespace LorraLia.Memory;

/// <summary>
/// Memory that can be read and written.
/// </summary>
public interface IMemory : IReadOnlyMemory, IMemoryWriter
{
}
