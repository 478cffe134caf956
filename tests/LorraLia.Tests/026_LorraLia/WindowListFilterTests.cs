using LorraLia.Shared.Services;
using Xunit;

namespace LorraLia.Tests.Shared
{
    public class WindowListFilterTests
    {
        [Theory]
        [InlineData("Notepad", "other.exe", true)]
        [InlineData("Other", "game.exe", true)]
        [InlineData("Other", "other.exe", false)]
        public void ComplexFilterMatchesWhenAnyFilterMatchesTitleOrProcess(string title, string processName, bool expected)
        {
            var filter = new ComplexWindowListFilter(
                new LambdaWindowListFilter(x => x.Title == "Notepad"),
                new LambdaWindowListFilter(x => x.ProcessName == "game.exe"));

            Assert.Equal(expected, filter.IsMatch(new TestWindow(title, processName)));
        }

        [Fact]
        public void FilterWhosePredicateThrowsDoesNotMatch()
        {
            var filter = new LambdaWindowListFilter(_ => throw new InvalidOperationException("broken filter"));

            Assert.False(filter.IsMatch(new TestWindow("Notepad", "notepad.exe")));
        }
    }
}
