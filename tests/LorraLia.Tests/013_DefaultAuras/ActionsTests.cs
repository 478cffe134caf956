using System;
using System.Diagnostics;
using System.Threading.Tasks;
using LorraLia.DefaultAuras.Actions.Delay;
using TordaLor;
using TordaLor.UI;
using Xunit;

namespace LorraLia.Tests.DefaultAuras
{
    public class ActionsTests
    {
        [Fact]
        public async Task TheDelayActionHoldsTheSequenceForItsLoadedDelay()
        {
            var random = new SharedRandomGenerator();
            using var action = new DelayActionViewModel(new RandomPeriodSelector(random), random);
            action.Properties = new DelayActionProperties { Delay = TimeSpan.FromSeconds(2) };

            var stopwatch = Stopwatch.StartNew();
            var execution = action.ExecuteAsync(default);
            await Task.Delay(100);
            Assert.False(execution.IsCompleted);
            Assert.True(action.IsBusy);

            await execution;
            Assert.True(stopwatch.Elapsed >= TimeSpan.FromMilliseconds(1990), $"returned after {stopwatch.ElapsedMilliseconds}ms");
            Assert.False(action.IsBusy);
        }
    }
}
