/*
 * Lookup side of the model system. It holds observable lists of known entities and variable editor
 * types, plus resolvers from properties or types to models, proxies, editors, default properties
 * and descriptors.
 */
using System;
using DynamicData;

namespace LorraLia.Shared.Services;

public interface IAuraRepository
{
    IObservableList<AuraEntityDescriptor> KnownEntities { get; }
    IObservableList<Type> VariableEditorTypes { get; }

    IObservable<Type> WatchModelType(IAuraProperties properties);

    IAuraProperties ResolveDefaultProperties(IAuraProperties properties);

    Type ResolveProxyType<TAuraBaseType>(IAuraProperties properties);

    /// <summary>
    /// Returns whether a model type was found, resolving either from a properties instance or from
    /// a properties type.
    /// </summary>
    bool TryResolveModelType(IAuraProperties properties, out Type modelType);

    bool TryResolveModelType(Type propertiesType, out Type modelType);

    bool TryResolveEditorType(Type modelType, out Type editorType);

    bool TreResolveDescription(Type modelType, out AuraEntityDescriptor descriptor);
}
