/*
 * Extends MVC options with a RoutePrefixConvention built from the given route attribute, inserted
 * at index 0 so it comes first in the conventions list.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Routing;

namespace LorraLia.Web.Shared.Scaffolding;

public static class MvcOptionsExtension
{
    public static void UseCentralRoutePrefix(this MvcOptions options, IRouteTemplateProvider routeAttribute)
    {
        options.Conventions.Insert(0, new RoutePrefixConvention(routeAttribute));
    }
}
