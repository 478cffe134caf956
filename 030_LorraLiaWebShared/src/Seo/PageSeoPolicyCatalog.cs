using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Web.Shared.Seo;

/// <summary>
/// The routed pages (components with a route attribute) of the given assemblies, one entry per
/// route, with the page's SEO policy attribute or, without one, an indexed page in the sitemap.
/// </summary>
public sealed class PageSeoPolicyCatalog : IPageSeoPolicyCatalog
{
    private readonly IReadOnlyCollection<PageSeoPolicyEntry> policies;

    public PageSeoPolicyCatalog(IEnumerable<Assembly> assemblies)
    {
        policies = assemblies
            .SelectMany(x => x.GetTypes())
            .Where(x => typeof(IComponent).IsAssignableFrom(x) && !x.IsAbstract)
            .SelectMany(type =>
            {
                var policy = type.GetCustomAttribute<PageSeoPolicyAttribute>() ?? new PageSeoPolicyAttribute();
                return type.GetCustomAttributes<RouteAttribute>()
                    .Select(route => new PageSeoPolicyEntry(type, route.Template, policy.Indexing, policy.IncludeInSitemap, policy.GetLastModified()));
            })
            .ToArray();
    }

    public IReadOnlyCollection<PageSeoPolicyEntry> GetPolicies()
    {
        return policies;
    }
}
