using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace TordaLor.UI;

/// <summary>
/// An automation peer of a window that reports no children, so UI automation does not walk the
/// window's content.
/// </summary>
public sealed class NoopWindowAutomationPeer : WindowAutomationPeer
{
    public NoopWindowAutomationPeer(Window owner)
        : base(owner)
    {
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
        return new List<AutomationPeer>();
    }
}
