/*
 * Contracts for building robots.txt and sitemap.xml from the request context, for providing
 * sitemap entries for a base URI, and for a snapshot store that serves entries and can be
 * invalidated. PageSeoIndexing states whether a page may be indexed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace LorraLia.Web.Shared.Seo;

public interface ISeoPublicationService
{
    Task<string> BuildRobotsTxtAsync(HttpContext context, CancellationToken cancellationToken = default);

    Task<string> BuildSitemapXmlAsync(HttpContext context, CancellationToken cancellationToken = default);
}

public interface ISeoSitemapEntryProvider
{
    Task<IReadOnlyCollection<SeoSitemapEntry>> GetEntriesAsync(Uri baseUri, CancellationToken cancellationToken = default);
}

public interface ISeoSitemapSnapshotStore
{
    /// <summary>
    /// Without an argument, the invalidation reason is "unspecified".
    /// </summary>
    void Invalidate(string reason = "unspecified");

    Task<IReadOnlyCollection<SeoSitemapEntry>> GetEntriesAsync(Uri baseUri, CancellationToken cancellationToken = default);
}

public enum PageSeoIndexing
{
    Index,
    NoIndex
}
