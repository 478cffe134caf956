/*
 * Metro window whose accessibility tree is served by a NoopWindowAutomationPeer instead of the
 * default window peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using MahApps.Metro.Controls;
using TordaLor.UI;

namespace TordaLor.Native
{
    public class FastMetroWindow : MetroWindow
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new NoopWindowAutomationPeer(this);
        }
    }
}
