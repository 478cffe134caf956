/*
 * Trigger contract with a settable window match expression and a read-only handle to the active
 * window.
 */
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Triggers.WinActive;

public interface IWinActiveTrigger : IAuraTrigger
{
    WindowMatchExpression TargetWindow { get; set; }
    IWindowHandle ActiveWindow { get; }
}
