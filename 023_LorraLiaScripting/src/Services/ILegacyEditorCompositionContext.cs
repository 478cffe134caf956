/*
 * Resolves an exported instance of a requested type for the legacy editor.
 */
namespace LorraLia.Scripting.Services;

public interface ILegacyEditorCompositionContext
{
    TExport GetExport<TExport>();
}
