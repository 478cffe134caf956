/*
 * Single-method contract that renders a Markdown request into a document.
 */
namespace LorraLia.Web.Shared.Markdown;

public interface IAuraMarkdownService
{
    AuraMarkdownDocument Render(AuraMarkdownRenderRequest request);
}
