/*
 * Creates aura models, proxies, property editors and variable editors. Each generic create returns
 * the base type TAuraBaseType that the caller chooses.
 */
using LorraLia.Shared.Variables;

namespace LorraLia.Shared.Services;

public interface IAuraObjectFactory
{
    /// <summary>
    /// The model types registered, one per properties type.
    /// </summary>
    IEnumerable<Type> ModelTypes { get; }

    IDefaultVariableEditor CreateVariableEditor(Type modelType);
    TAuraBaseType CreateProxy<TAuraBaseType>(IAuraProperties properties) where TAuraBaseType : IAuraObject;
    TAuraBaseType CreateModel<TAuraBaseType>(Type auraModelType) where TAuraBaseType : IAuraObject;
    /// <summary>
    /// There are two ways to create a model: from an explicit model type, or from a properties
    /// instance.
    /// </summary>
    TAuraBaseType CreateModel<TAuraBaseType>(IAuraProperties properties) where TAuraBaseType : IAuraObject;
    /// <summary>
    /// An editor can be built from a live model or from its type alone.
    /// </summary>
    IAuraPropertiesEditor CreateEditor(IAuraObject model);
    IAuraPropertiesEditor CreateEditor(Type modelType);
}
