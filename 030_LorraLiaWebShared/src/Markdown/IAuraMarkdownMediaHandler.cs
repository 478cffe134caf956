/*
 * Try-pattern contract: a handler returns false for requests it does not take.
 */
namespace LorraLia.Web.Shared.Markdown;

public interface IAuraMarkdownMediaHandler
{
    bool TryHandle(AuraMarkdownMediaRequest request, out AuraMarkdownMediaResult result);
}
