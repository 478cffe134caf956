using System;
using System.Reactive.Concurrency;
using LorraLia.DefaultAuras.Triggers.Timer;
using LorraLia.Tests.Shared;
using Xunit;

namespace LorraLia.Tests.DefaultAuras
{
    public class TriggersTests
    {
        [Fact]
        public void TheTimerActivatesAfterItsIntervalAndDeactivatesAfterItsActivePeriod()
        {
            var start = new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.Zero);
            var scheduler = new HistoricalScheduler(start);
            using var trigger = new TimerTrigger(scheduler);
            trigger.TimerActivationPeriod = TimeSpan.FromSeconds(5);
            trigger.TimerDeactivationPeriod = TimeSpan.FromSeconds(2);

            Wait.Until(() => trigger.IsActive == false, "inactive while the interval runs");
            scheduler.AdvanceBy(TimeSpan.FromSeconds(4));
            Assert.Null(trigger.TimerActivationTimestamp);

            scheduler.AdvanceBy(TimeSpan.FromSeconds(1));
            Wait.Until(() => trigger.IsActive == true, "active once the interval has passed");
            Assert.Equal(start.AddSeconds(5).LocalDateTime, trigger.TimerActivationTimestamp);

            scheduler.AdvanceBy(TimeSpan.FromSeconds(2));
            Wait.Until(() => trigger.IsActive == false, "inactive again after the active period");
        }
    }
}
