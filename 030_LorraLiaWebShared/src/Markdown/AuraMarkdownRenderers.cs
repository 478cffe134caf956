using Markdig.Extensions.CustomContainers;
using Markdig.Extensions.Tables;
using Markdig.Renderers;
using Markdig.Renderers.Html;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Renders a ::: container as the default div, marked with a common class so styles can find every
/// container kind.
/// </summary>
public sealed class AuraCustomContainerRenderer : HtmlCustomContainerRenderer
{
    protected override void Write(HtmlRenderer renderer, CustomContainer obj)
    {
        obj.GetAttributes().AddClass("aura-md-container");
        base.Write(renderer, obj);
    }
}

/// <summary>
/// Wraps each table in a scrolling div, so wide tables do not stretch the page on small screens.
/// </summary>
public sealed class AuraResponsiveTableRenderer : HtmlTableRenderer
{
    protected override void Write(HtmlRenderer renderer, Table table)
    {
        renderer.EnsureLine();
        renderer.Write("<div class=\"aura-md-table\">");
        base.Write(renderer, table);
        renderer.EnsureLine();
        renderer.WriteLine("</div>");
    }
}
