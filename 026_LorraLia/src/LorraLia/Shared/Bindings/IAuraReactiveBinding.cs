/*
 * Reactive binding that reports its binding type and its model-based source provider.
 */
using TordaLor.Bindings;

namespace LorraLia.Shared.Bindings;

public interface IAuraReactiveBinding : IReactiveBinding
{
    AuraBindingType BindingType { get; }
    
    IAuraModelValueProvider SourceValueProvider { get; }
}
