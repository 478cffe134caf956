/*
 * Read-only position index of an object.
 */
namespace LorraLia.Shared;

public interface IHasIndex
{
    int Index { get; }
}
