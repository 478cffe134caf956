using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Routing;

namespace LorraLia.Web.Shared.Scaffolding;

/// <summary>
/// Puts one route prefix in front of every controller route: attribute routes are combined with
/// it, and controllers without a route get the prefix as their route.
/// </summary>
public sealed class RoutePrefixConvention : IApplicationModelConvention
{
    private readonly AttributeRouteModel routePrefix;

    public RoutePrefixConvention(IRouteTemplateProvider route)
    {
        routePrefix = new AttributeRouteModel(route);
    }

    public void Apply(ApplicationModel application)
    {
        foreach (var selector in application.Controllers.SelectMany(x => x.Selectors))
        {
            selector.AttributeRouteModel = selector.AttributeRouteModel != null
                ? AttributeRouteModel.CombineAttributeRouteModel(routePrefix, selector.AttributeRouteModel)
                : routePrefix;
        }
    }
}
