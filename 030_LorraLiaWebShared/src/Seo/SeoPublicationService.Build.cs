using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace LorraLia.Web.Shared.Seo;

/// <summary>
/// robots.txt and sitemap.xml for the requesting host: pages come from the policy catalog
/// (indexable, listed, without route parameters), other entries from the snapshot store.
/// </summary>
public sealed partial class SeoPublicationService
{
    private static readonly XNamespace SitemapNamespace = "http://www.sitemaps.org/schemas/sitemap/0.9";

    private readonly IPageSeoPolicyCatalog policyCatalog;
    private readonly ISeoSitemapSnapshotStore snapshotStore;

    public SeoPublicationService(IPageSeoPolicyCatalog policyCatalog, ISeoSitemapSnapshotStore snapshotStore)
    {
        this.policyCatalog = policyCatalog;
        this.snapshotStore = snapshotStore;
    }

    public Task<string> BuildRobotsTxtAsync(HttpContext context, CancellationToken cancellationToken = default)
    {
        var baseUri = GetBaseUri(context);
        var builder = new StringBuilder();
        builder.AppendLine("User-agent: *");
        foreach (var route in policyCatalog.GetPolicies().Where(x => x.Indexing == PageSeoIndexing.NoIndex).Select(x => NormalizeRoute(x.Route)).Distinct())
        {
            builder.AppendLine($"Disallow: {route}");
        }

        builder.AppendLine("Allow: /");
        builder.AppendLine($"Sitemap: {new Uri(baseUri, "sitemap.xml")}");
        return Task.FromResult(builder.ToString());
    }

    public async Task<string> BuildSitemapXmlAsync(HttpContext context, CancellationToken cancellationToken = default)
    {
        var baseUri = GetBaseUri(context);
        var pages = policyCatalog.GetPolicies()
            .Where(x => x.IncludeInSitemap && x.Indexing == PageSeoIndexing.Index && !x.Route.Contains('{'))
            .Select(x => new SeoSitemapEntry(new Uri(baseUri, NormalizeRoute(x.Route).TrimStart('/')), x.LastModified));
        var entries = await snapshotStore.GetEntriesAsync(baseUri, cancellationToken);

        var urlSet = new XElement(SitemapNamespace + "urlset");
        foreach (var entry in pages.Concat(entries).GroupBy(x => x.Url).Select(x => x.First()))
        {
            var url = new XElement(SitemapNamespace + "url", new XElement(SitemapNamespace + "loc", entry.Url.ToString()));
            if (entry.LastModified is { } lastModified)
            {
                url.Add(new XElement(SitemapNamespace + "lastmod", lastModified.UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            }

            urlSet.Add(url);
        }

        return new XDocument(new XDeclaration("1.0", "utf-8", null), urlSet).Declaration + Environment.NewLine + urlSet;
    }

    private static Uri GetBaseUri(HttpContext context)
    {
        var request = context.Request;
        return new Uri($"{request.Scheme}://{request.Host}{request.PathBase}/");
    }

    private static string NormalizeRoute(string route)
    {
        return "/" + (route ?? string.Empty).Trim().TrimStart('/');
    }
}

/// <summary>
/// Keeps the provider entries per base URI until Invalidate or until the refresh interval passes.
/// </summary>
public sealed partial class SeoSitemapSnapshotStore : ISeoSitemapSnapshotStore
{
    private readonly IReadOnlyList<ISeoSitemapEntryProvider> providers;
    private readonly SeoPublicationOptions options;
    private readonly ConcurrentDictionary<Uri, (DateTimeOffset CreatedAt, IReadOnlyCollection<SeoSitemapEntry> Entries)> snapshots = new();

    public SeoSitemapSnapshotStore(IEnumerable<ISeoSitemapEntryProvider> providers, SeoPublicationOptions options)
    {
        this.providers = providers.ToArray();
        this.options = options;
    }

    public void Invalidate(string reason = "unspecified")
    {
        snapshots.Clear();
    }

    public async Task<IReadOnlyCollection<SeoSitemapEntry>> GetEntriesAsync(Uri baseUri, CancellationToken cancellationToken = default)
    {
        var now = DateTimeOffset.UtcNow;
        if (snapshots.TryGetValue(baseUri, out var snapshot) && now - snapshot.CreatedAt < options.SitemapRefreshInterval)
        {
            return snapshot.Entries;
        }

        var entries = new List<SeoSitemapEntry>();
        foreach (var provider in providers)
        {
            entries.AddRange(await provider.GetEntriesAsync(baseUri, cancellationToken));
        }

        snapshots[baseUri] = (now, entries);
        return entries;
    }
}
