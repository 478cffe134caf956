namespace LorraLia.Shared.Model;

/// <summary>
/// Access to the entries of a source cache (e.g. the variables of an item) used by variable editors.
/// </summary>
public sealed class SourceCacheAccessor<TObject, TKey>
{
}
