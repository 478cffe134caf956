/*
 * Lists three ways a node editor is hosted: docked, maximized, popout.
 */
namespace LorraLia.BehaviorTree.Editor;

public enum BTNodeEditorHostMode
{
    Docked,
    Maximized,
    Popout
}
