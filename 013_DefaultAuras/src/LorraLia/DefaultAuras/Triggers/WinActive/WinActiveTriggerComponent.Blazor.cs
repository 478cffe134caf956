/*
 * Editor view for a window-active trigger that rebuilds the trigger's Test process filter from its
 * command line and window match parameters.
 */
namespace LorraLia.DefaultAuras.Triggers.WinActive;

[BlazorView(DataContextType = typeof(WinActiveTrigger))]
public partial class WinActiveTriggerComponent : BlazorReactiveComponent<WinActiveTrigger>
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // CombineLatest emits only after both values have arrived, then builds a fresh filter
        // whenever either one changes.
        ViewModel.WhenChanged(x => x.CommandLine)
            .CombineLatest(ViewModel.WhenChanged(x => x.WindowMatchParams), (process, windowMatch) => new ProcessFilter(process) { WindowMatchParams = windowMatch })
            .SubscribeSafe(x => { ViewModel.Test = x; }, ViewModel.ErrorHandler)
            .AddTo(ViewModel.Anchors);
    }
}
