using TordaLor.Bindings;

namespace LorraLia.Shared.Bindings;

/// <summary>
/// A binding of an aura object seen with its aura source: property to property, its source
/// being the AuraModelPropertyWatcher the binding was made with.
/// </summary>
internal sealed class AuraReactiveBinding : IAuraReactiveBinding
{
    private readonly IReactiveBinding binding;

    public AuraReactiveBinding(IReactiveBinding binding)
    {
        this.binding = binding;
    }

    public AuraBindingType BindingType => AuraBindingType.PropertyToProperty;

    public IAuraModelValueProvider SourceValueProvider => binding.SourceWatcher as IAuraModelValueProvider;

    public string TargetPropertyPath => binding.TargetPropertyPath;

    public IValueProvider SourceWatcher => binding.SourceWatcher;

    public void Dispose()
    {
        binding.Dispose();
    }
}
