/*
 * Sitemap entry record, options whose sitemap refresh interval defaults to 30 minutes, and the
 * service's partial declaration.
 */
using System;

namespace LorraLia.Web.Shared.Seo;

public sealed record SeoSitemapEntry(Uri Url, DateTimeOffset? LastModified);

public sealed class SeoPublicationOptions
{
    public TimeSpan SitemapRefreshInterval { get; set; } = TimeSpan.FromMinutes(30);
}

public sealed partial class SeoPublicationService : ISeoPublicationService
{
}
