/*
 * Shows the import dialog, either from the clipboard or from the given args.
 */
using System.Threading.Tasks;

namespace LorraLia.Shared.Services;

public interface IImportWindowDisplayer
{
    Task ShowDialogFromClipboard();
    Task ShowDialog(ImportWindowArgs args);
}
