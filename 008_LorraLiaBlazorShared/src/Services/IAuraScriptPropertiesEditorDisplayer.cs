/*
 * Shows the script properties editor dialog for the given arguments asynchronously.
 */
using System.Threading.Tasks;

namespace LorraLia.Blazor.Shared.Services;

public interface IAuraScriptPropertiesEditorDisplayer
{
    Task ShowDialogAsync(AuraScriptPropertiesEditorArgs args);
}
