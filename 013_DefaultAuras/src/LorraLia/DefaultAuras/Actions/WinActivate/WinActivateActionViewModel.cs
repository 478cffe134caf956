using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.WinActivate;

/// <summary>
/// Step that brings the window matching TargetWindow to the foreground, waiting up to Timeout for
/// such a window to appear; fails when none does.
/// </summary>
internal sealed class WinActivateActionViewModel : AuraActionBase<WinActivateActionProperties>, IWinActivateAction
{
    private static readonly IFluentLog Log = typeof(WinActivateActionViewModel).PrepareLogger();

    private readonly IWindowSelector windowSelector;
    private TimeSpan timeout;

    public WinActivateActionViewModel(IWindowSelector windowSelector)
    {
        this.windowSelector = windowSelector.AddTo(Anchors);
    }

    public IWindowHandle ActiveWindow => windowSelector.ActiveWindow;

    [AuraProperty]
    public WindowMatchExpression TargetWindow
    {
        // The match settings live in the window selector, as in WinExistsTrigger.
        get => windowSelector.TargetWindow;
        set => windowSelector.TargetWindow = value;
    }

    [AuraProperty]
    public TimeSpan Timeout
    {
        get => timeout;
        set => RaiseAndSetIfChanged(ref timeout, value);
    }

    protected override void VisitLoad(WinActivateActionProperties properties)
    {
        base.VisitLoad(properties);
        TargetWindow = properties.WindowMatchParams;
        Timeout = properties.Timeout;
    }

    protected override void VisitSave(WinActivateActionProperties properties)
    {
        base.VisitSave(properties);
        properties.WindowMatchParams = TargetWindow;
        properties.Timeout = timeout;
    }

    protected override Task ExecuteInternal(CancellationToken cancellationToken)
    {
        if (!windowSelector.TryWaitForValue(x => x.ActiveWindow, window => window != null, timeout))
        {
            throw new TimeoutException($"No window matching {TargetWindow} appeared within {timeout.TotalMilliseconds:F0}ms");
        }

        var window = windowSelector.ActiveWindow;
        Log.Debug($"[WinActivate] Activating window {window}");
        if (!UnsafeNative.SetForegroundWindow(window.Handle))
        {
            Log.Warn($"[WinActivate] Failed to activate window {window}");
        }

        return Task.CompletedTask;
    }

    public override string ToString()
    {
        return $"{base.ToString()}, TargetWindow: {TargetWindow}";
    }
}
