/*
 * An aura object that reports whether it can be resolved.
 */
namespace LorraLia.Shared.Model;

public interface IProxyAuraModel : IAuraObject
{
    bool IsResolvable { get; }
}
