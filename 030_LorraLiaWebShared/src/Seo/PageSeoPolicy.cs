/*
 * SEO settings per page. An inheritable class attribute sets indexing, sitemap inclusion and a
 * last-modified date, and a record pairs those settings with the page type and route.
 */
using System;

namespace LorraLia.Web.Shared.Seo;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class PageSeoPolicyAttribute : Attribute
{
    public PageSeoIndexing Indexing { get; init; } = PageSeoIndexing.Index;

    public bool IncludeInSitemap { get; init; } = true;

    public string LastModified { get; init; }

    public DateTimeOffset? GetLastModified()
    {
        // LastModified must match yyyy-MM-dd exactly or ParseExact throws; the result is midnight,
        // using the local offset.
        return string.IsNullOrWhiteSpace(LastModified)
            ? null
            : new DateTimeOffset(DateOnly.ParseExact(LastModified, "yyyy-MM-dd", null).ToDateTime(TimeOnly.MinValue));
    }
}

public sealed record PageSeoPolicyEntry(
    Type PageType,
    string Route,
    PageSeoIndexing Indexing,
    bool IncludeInSitemap,
    DateTimeOffset? LastModified);
