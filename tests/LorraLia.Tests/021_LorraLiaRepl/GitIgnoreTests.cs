using LorraLia.Repl.Git;
using Xunit;

namespace LorraLia.Tests.Repl
{
    public class GitIgnoreTests
    {
        [Fact]
        public void NegatedPatternKeepsPath()
        {
            var gitIgnore = new GitIgnore().AddPatterns(new[] { "*.log", "!keep.log" });

            Assert.True(gitIgnore.IsIgnored("logs/a.log"));
            Assert.False(gitIgnore.IsIgnored("logs/keep.log"));
        }
    }
}
