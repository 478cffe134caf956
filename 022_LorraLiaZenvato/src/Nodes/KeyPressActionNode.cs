using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Services;
using PInvoke;
using TordaLor.UI;
using Unity;

namespace LorraLia.Zenvato.Nodes;

/// <summary>
/// Behavior-tree action that presses its key (hotkey text such as "A" or "Ctrl+F1", the modifiers held around the key)
/// through user32's SendInput: the down events when ButtonStateDown, then after PressDuration the up events when
/// ButtonStateUp. It succeeds when every event was sent; its counter names are saved only. Windows only: elsewhere
/// the tick fails (no user32).
/// </summary>
[AuraEntity(Name = "Key Press")]
public sealed class KeyPressActionNode : SendInputNode<KeyPressActionNodeProperties>
{
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var settings = OwnConfiguration;
        var gesture = Container.Resolve<IHotkeyConverter>().ConvertFromString(settings.Key);
        var keys = new[] { (ModifierKeys.Control, Key.LeftCtrl), (ModifierKeys.Shift, Key.LeftShift), (ModifierKeys.Alt, Key.LeftAlt), (ModifierKeys.Windows, Key.LWin) }
            .Where(x => gesture.ModifierKeys.HasFlag(x.Item1)).Select(x => x.Item2).Append(gesture.Key)
            .Select(x => (User32.VirtualKey)KeyInterop.VirtualKeyFromKey(x)).ToArray();
        var success = !settings.ButtonStateDown || Send(keys, default);
        try
        {
            await Task.Delay(settings.PressDuration, cancellationToken);
        }
        finally
        {
            // The key is released also when the tick is cancelled while it is held.
            success &= !settings.ButtonStateUp || Send(keys.Reverse().ToArray(), User32.KEYEVENTF.KEYEVENTF_KEYUP);
        }

        return success ? NodeStatus.Success : NodeStatus.Failure;
    }

    private static bool Send(User32.VirtualKey[] keys, User32.KEYEVENTF flags)
    {
        var inputs = keys.Select(x => new User32.INPUT { type = User32.InputType.INPUT_KEYBOARD, Inputs = new User32.INPUT.InputUnion { ki = new User32.KEYBDINPUT { wVk = x, dwFlags = flags } } }).ToArray();
        return User32.SendInput(inputs.Length, inputs, Marshal.SizeOf<User32.INPUT>()) == inputs.Length;
    }
}
