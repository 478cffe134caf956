/*
 * Disposable holder that receives config metadata through Set. It exposes the resulting items in a
 * source cache keyed by string, with flags for proxies and loading.
 */
using DynamicData;
using TordaLor.Modularity;

namespace LorraLia.Shared.Model;

public interface ILazyAuraObjectCache<T> :IDisposable where T : IAuraObject
{
    PoeConfigMetadata<IAuraProperties>[] Properties { get; }
    ISourceCache<T, string> Items { get; }
    public bool HasProxies { get; }
    public bool IsLoading { get; }
   
    void Set(PoeConfigMetadata<IAuraProperties>[] metadataList);
}
