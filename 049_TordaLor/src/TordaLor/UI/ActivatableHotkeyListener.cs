/*
 * Hotkey listener shared resource with an Activated flag that only this class can set.
 */
using TordaLor.Logging;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed class ActivatableHotkeyListener : SharedResourceBase, IHotkeyListener
{
    private readonly bool handled;
    private readonly IFluentLog log;

    private IFluentLog Log => log;

    public bool Activated { get; private set; }
}
