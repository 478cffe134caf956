/*
 * Exposes a read-only name, the base of the naming and path interfaces.
 */
namespace LorraLia.Shared;

public interface IHasName
{
    string Name { get; }
}
