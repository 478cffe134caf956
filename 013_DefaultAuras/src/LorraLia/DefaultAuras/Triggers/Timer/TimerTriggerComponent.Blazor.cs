/*
 * Editor view for a timer trigger that keeps the trigger's Status in step with IntervalSeconds,
 * splitting the interval into minutes, seconds and milliseconds.
 */
namespace LorraLia.DefaultAuras.Triggers.Timer;

[BlazorView(DataContextType = typeof(TimerTrigger))]
public partial class TimerTriggerComponent : BlazorReactiveComponent<TimerTrigger>
{
    [Inject]
    public IClock Clock { get; init; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The subscription is tied to the trigger's Anchors rather than the component's, and its
        // errors go to the trigger's ErrorHandler.
        ViewModel.WhenChanged(x => x.IntervalSeconds)
            .Select(
                x =>
                {
                    var elapsed = TimeSpan.FromSeconds(x);
                    // An interval of 125 seconds gives 2 minutes and 5 seconds; 6000 seconds gives
                    // 100 minutes, shown as 99.
                    var totalElapsedSec = (int)Math.Floor(elapsed.TotalSeconds);

                    return new TimerStatus
                           {
                               Minutes = Math.Min(99, totalElapsedSec / 60),
                               Seconds = Math.Min(99, totalElapsedSec % 60),
                               Milliseconds = Math.Min(999, elapsed.Milliseconds)
                           };
                })
            .SubscribeSafe(x => ViewModel.Status = x, ViewModel.ErrorHandler)
            .AddTo(ViewModel.Anchors);
    }
}
