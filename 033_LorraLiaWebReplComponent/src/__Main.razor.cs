/*
 * Routable component at /__main that renders one fixed heading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace LorraLia.Web.Repl.Component;

[Route("/__main")]
public class __Main : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence number 0 tags this frame for render-tree diffing.
        __builder.AddMarkupContent(0, "<h3>Hello World!</h3>");
    }
}
