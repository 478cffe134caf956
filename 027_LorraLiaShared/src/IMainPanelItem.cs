/*
 * Main panel entry: named and selectable, with an icon CSS class and activity and panel automation
 * ids.
 */
using TordaLor.Common;

namespace LorraLia.Shared;

public interface IMainPanelItem : IHasName, ICanBeSelected
{
    string IconCssClass { get; }
    
    string ActivityAutomationId { get; }

    string PanelAutomationId { get; }
}
