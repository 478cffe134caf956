/*
 * Declares an aura action with a settable window match expression and timeout, plus a read-only
 * ActiveWindow handle.
 */
using System;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Actions.WinActivate;

public interface IWinActivateAction : IAuraAction
{
    public WindowMatchExpression TargetWindow { get; set; }

    public IWindowHandle ActiveWindow { get; }
    
    public TimeSpan Timeout { get; set; }
}
