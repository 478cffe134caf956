namespace LorraLia.Web.Shared.Seo;

/// <summary>
/// Holds a snapshot of sitemap entries.
/// </summary>
public sealed partial class SeoSitemapSnapshotStore
{
}
