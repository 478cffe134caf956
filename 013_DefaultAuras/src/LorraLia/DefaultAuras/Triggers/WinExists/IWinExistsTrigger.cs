/*
 * Trigger contract with a settable window match expression and a read-only active window handle,
 * same shape as the active-window trigger.
 */
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Triggers.WinExists;

public interface IWinExistsTrigger : IAuraTrigger
{
    WindowMatchExpression TargetWindow { get; set; }
    IWindowHandle ActiveWindow { get; }
}
