/*
 * Exposes a read-only description string to any reader.
 */
namespace LorraLia.Shared;

public interface IHasDescription
{
    string Description { get; }
}
