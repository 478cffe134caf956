/*
 * Base contract for aura objects: a bindable reactive object with an id, a settable context and an
 * error provider. Bindings are added or looked up by property path, and a properties object comes
 * with a stream of its changes. The generic form narrows Properties to one type through new.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorraLia.Shared.Bindings;
using TordaLor.Bindings;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IAuraObject : IBindableReactiveObject,
    IHasId, ICanSetContext, IHasErrorProvider
{
    IAuraReactiveBinding AddOrUpdateBinding(AuraBindingProperties bindingProperties);
    IAuraReactiveBinding ResolveBinding(string propertyPath);

    IAuraProperties Properties { get; set; }
    
    bool RaisePropertiesWithBindings { get; set; }
    
    IObservable<string> PropertiesChanges { get; }
}

public interface IAuraObject<TProperties> : IAuraObject
    where TProperties : class
{
    new TProperties Properties { get; set; }
}
