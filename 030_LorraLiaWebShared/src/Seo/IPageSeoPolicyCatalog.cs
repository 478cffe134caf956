/*
 * Supplies the full set of per-page SEO policy entries as one collection.
 */
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Seo;

public interface IPageSeoPolicyCatalog
{
    IReadOnlyCollection<PageSeoPolicyEntry> GetPolicies();
}
