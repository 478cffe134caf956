/*
 * Read-only id of type T; the out modifier makes it covariant, so IHasTypedId<string> converts to
 * IHasTypedId<object>.
 */
namespace LorraLia.Shared;

public interface IHasTypedId<out T>
{
    T Id { get; }
}
