/*
 * Turns stored config metadata into aura properties and models, and turns properties back into
 * metadata. It also acts as a unique id generator. Models are created from metadata or from
 * properties, with or without a parent container.
 */
using System.Collections.Generic;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using TordaLor.Services;
using System.Reactive;

namespace LorraLia.Shared.Services;

public interface IEyeEntityFactory : IUniqueIdGenerator
{
    IEnumerable<PoeConfigMetadata<IAuraProperties>> ToMetadata(IEnumerable<IAuraProperties> properties);
    /// <summary>
    /// Emits Unit, so it signals only that a reload happened and carries no data.
    /// </summary>
    IObservable<Unit> ReloadModelsSink { get; }
    IAuraProperties Deserialize(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata);
    /// <summary>
    /// Lets callers check properties before calling Create.
    /// </summary>
    bool CanCreateModel(IAuraProperties modelProperties);
    TModel CreateProxy<TModel>(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata) where TModel : IAuraObject;
    TModel Create<TModel>(IEntityContainer parent, PoeConfigMetadata<IAuraProperties> metadata) where TModel : IAuraObject;
    TModel Create<TModel>(IEntityContainer parent, IAuraProperties modelProperties) where TModel : IAuraObject;
    TModel Create<TModel>(IAuraProperties modelProperties) where TModel : IAuraObject;
}
