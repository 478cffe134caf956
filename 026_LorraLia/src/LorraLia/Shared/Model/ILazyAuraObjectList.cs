/*
 * Has the same shape as ILazyAuraObjectCache, but keeps items in an ordered ISourceList instead of
 * a keyed cache.
 */
using DynamicData;
using TordaLor.Modularity;

namespace LorraLia.Shared.Model;

public interface ILazyAuraObjectList<T> : IDisposable where T : IAuraObject
{
    PoeConfigMetadata<IAuraProperties>[] Properties { get; }
    ISourceList<T> Items { get; }
    public bool HasProxies { get; }
    public bool IsLoading { get; }

    void Set(PoeConfigMetadata<IAuraProperties>[] metadataList);
}
