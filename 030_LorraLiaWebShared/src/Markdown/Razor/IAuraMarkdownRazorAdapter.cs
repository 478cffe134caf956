/*
 * Builds Razor models from a render request or an already rendered document; options may be null.
 */
namespace LorraLia.Web.Shared.Markdown.Razor;

public interface IAuraMarkdownRazorAdapter
{
    AuraMarkdownRazorModel Render(AuraMarkdownRenderRequest request, AuraMarkdownRazorOptions? options = null);

    AuraMarkdownRazorModel CreateModel(AuraMarkdownDocument document, AuraMarkdownRazorOptions? options = null);
}
