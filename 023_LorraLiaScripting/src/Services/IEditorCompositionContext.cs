/*
 * Resolves an export of the requested type from the editor's composition.
 */
namespace LorraLia.Scripting.Services;

public interface IEditorCompositionContext
{
    TExport GetExport<TExport>();
}
