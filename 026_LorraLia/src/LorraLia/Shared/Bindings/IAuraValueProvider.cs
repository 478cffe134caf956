/*
 * Value provider that exposes its binding settings.
 */
using TordaLor.Bindings;

namespace LorraLia.Shared.Bindings;

public interface IAuraValueProvider : IValueProvider
{
    AuraBindingProperties Properties { get; }
}
