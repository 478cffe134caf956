using System.Reactive.Subjects;
using LorraLia.Shared.Bindings;

namespace LorraLia.Shared;

/// <summary>
/// The IAuraObject members of AuraObjectBase (AuraObjectBase.cs holds the rest).
/// </summary>
public abstract partial class AuraObjectBase
{
    private readonly Subject<string> propertiesChanges = new();

    public bool RaisePropertiesWithBindings { get; set; }

    /// <summary>
    /// Names of saved properties (or binding changes) that changed outside of loading, at most
    /// one per autosave period.
    /// </summary>
    public IObservable<string> PropertiesChanges => propertiesChanges;

    public IAuraReactiveBinding AddOrUpdateBinding(AuraBindingProperties bindingProperties)
    {
        return new AuraReactiveBinding(AddBinding(bindingProperties));
    }

    public IAuraReactiveBinding ResolveBinding(string propertyPath)
    {
        var binding = Bindings.Lookup(propertyPath);
        return binding.HasValue ? new AuraReactiveBinding(binding.Value) : null;
    }
}
