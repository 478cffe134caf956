using Xunit;

namespace LorraLia.Tests.Shared
{
    public class ComplexAuraActionTests
    {
        [Fact]
        public async Task RunsChildrenInOrderSkippingIgnoredOnes()
        {
            var log = new List<string>();
            using var action = new TestComplexAction();
            action.Add(new RecordingAction("first", log));
            action.Add(new RecordingAction("ignored", log) { IsIgnored = true });
            action.Add(new RecordingAction("last", log));

            await action.ExecuteAsync(CancellationToken.None);

            Assert.Equal(new[] { "first", "last" }, log);
            Assert.False(action.IsBusy);
        }

        [Fact]
        public async Task CancelStopsTheSequenceBeforeTheNextChild()
        {
            var log = new List<string>();
            using var action = new TestComplexAction();
            action.Add(new RecordingAction("first", log, () => action.Cancel()));
            action.Add(new RecordingAction("second", log));

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => action.ExecuteAsync(CancellationToken.None));

            Assert.Equal(new[] { "first" }, log);
            Assert.False(action.IsBusy);
        }
    }
}
