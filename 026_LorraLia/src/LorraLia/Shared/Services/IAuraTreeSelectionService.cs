/*
 * Holds the currently selected eye item, settable by any caller.
 */
namespace LorraLia.Shared.Services;

public interface IAuraTreeSelectionService
{
    IEyeItem SelectedItem { get; set; }
}
