using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using TordaLor.Services;

namespace LorraLia.Shared.Services;

/// <summary>
/// Builds entities through the AuraRegistrator (the model registered for the properties' type) and hands out
/// ids from the container's IUniqueIdGenerator. Properties keep their own Id; the parent is not used to
/// change it.
/// </summary>
public sealed class EyeEntityFactory : IEyeEntityFactory
{
    private readonly AuraRegistrator registrator;
    private readonly IUniqueIdGenerator idGenerator;

    public EyeEntityFactory(AuraRegistrator registrator, IUniqueIdGenerator idGenerator)
    {
        this.registrator = registrator;
        this.idGenerator = idGenerator;
    }

    /// <summary>
    /// Nothing here asks for the models to be rebuilt.
    /// </summary>
    public IObservable<Unit> ReloadModelsSink { get; } = Observable.Never<Unit>();

    public string Next() => idGenerator.Next();

    public string NextWithTimestamp(bool includeTimestamp) => idGenerator.NextWithTimestamp(includeTimestamp);

    public string Next(string prefix) => idGenerator.Next(prefix);

    public IEnumerable<PoeConfigMetadata<IAuraProperties>> ToMetadata(IEnumerable<IAuraProperties> properties)
    {
        return properties.Select(x => new PoeConfigMetadata<IAuraProperties>(x));
    }

    public IAuraProperties Deserialize(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata)
    {
        return metadata.Value ?? throw new ArgumentException($"Properties {metadata.TypeName} ({metadata.AssemblyName}) are not loaded");
    }

    public bool CanCreateModel(IAuraProperties modelProperties)
    {
        return registrator.CanCreateModel(modelProperties);
    }

    public TModel CreateProxy<TModel>(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata) where TModel : IAuraObject
    {
        return registrator.CreateProxy<TModel>(metadata.Value ?? new ProxyAuraProperties());
    }

    public TModel Create<TModel>(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata) where TModel : IAuraObject
    {
        return Create<TModel>(parent, Deserialize(parent, metadata));
    }

    public TModel Create<TModel>(IEntityContainer parent, IAuraProperties modelProperties) where TModel : IAuraObject
    {
        return registrator.CreateModel<TModel>(modelProperties);
    }

    public TModel Create<TModel>(IAuraProperties modelProperties) where TModel : IAuraObject
    {
        return registrator.CreateModel<TModel>(modelProperties);
    }
}
