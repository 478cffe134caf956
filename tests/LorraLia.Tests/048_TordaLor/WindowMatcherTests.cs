using System;
using PInvoke;
using TordaLor.Native;
using Xunit;

namespace LorraLia.Tests.TordaLorNative;

public class WindowMatcherTests
{
    private const User32.WindowStylesEx Topmost = (User32.WindowStylesEx)0x00000008;

    [Theory]
    [InlineData(true, User32.WindowStylesEx.WS_EX_LAYERED, true)]
    [InlineData(true, User32.WindowStylesEx.WS_EX_LAYERED | Topmost, true)]
    [InlineData(true, Topmost, false)]
    [InlineData(false, User32.WindowStylesEx.WS_EX_LAYERED, false)]
    public void OwnLayeredMatcherTakesOnlyLayeredWindowsOfThisProcess(bool ownProcess, User32.WindowStylesEx styles, bool expected)
    {
        var window = new TestWindowHandle
        {
            ProcessId = ownProcess ? Environment.ProcessId : Environment.ProcessId + 1,
            WindowStylesEx = styles,
        };

        Assert.Equal(expected, new OwnLayeredWindowMatcher().IsMatch(window));
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void OwnWindowMatcherTakesWindowsOfThisProcess(bool ownProcess, bool expected)
    {
        var window = new TestWindowHandle { ProcessId = ownProcess ? Environment.ProcessId : Environment.ProcessId + 1 };

        Assert.Equal(expected, new OwnWindowMatcher().IsMatch(window));
    }

    [Fact]
    public void TitleMatcherTestsTheWindowTitle()
    {
        var matcher = new WindowTitleMatcher(new PrefixMatcher("Path of"));

        Assert.True(matcher.IsMatch(new TestWindowHandle { Title = "Path of Exile" }));
        Assert.False(matcher.IsMatch(new TestWindowHandle { Title = "Notepad" }));
    }

    [Fact]
    public void ProcessNameMatcherTestsTheProcessName()
    {
        var matcher = new WindowTrackerProcessNameMatcher(new PrefixMatcher("game"));

        Assert.True(matcher.IsMatch(new TestWindowHandle { ProcessName = "game", Title = "Notepad" }));
        Assert.False(matcher.IsMatch(new TestWindowHandle { ProcessName = "notepad", Title = "game" }));
    }

    private sealed class PrefixMatcher : IStringMatcher
    {
        private readonly string prefix;

        public PrefixMatcher(string prefix)
        {
            this.prefix = prefix;
        }

        public bool IsMatch(string value)
        {
            return value != null && value.StartsWith(prefix, StringComparison.Ordinal);
        }
    }
}
