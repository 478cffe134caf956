/*
 * Immutable record of the node being edited, its owning editor and the host mode, with each flag
 * comparing Mode to one value.
 */
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Editor;

public sealed record BTNodeEditorHostContext(
    BTNodeEditorHostMode Mode,
    IBTNode Node,
    IReactiveBehaviorTreeEditor Editor)
{
    public bool IsDocked => Mode == BTNodeEditorHostMode.Docked;
    public bool IsMaximized => Mode == BTNodeEditorHostMode.Maximized;
    public bool IsPopout => Mode == BTNodeEditorHostMode.Popout;
}
