using System;
using System.Collections.Immutable;
using DynamicData;
using LorraLia.DefaultAuras.Triggers.WinExists;
using LorraLia.Shared.Services;
using LorraLia.Tests.Shared;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Xunit;

namespace LorraLia.Tests.DefaultAuras
{
    public class DefaultAurasTriggerTests
    {
        private sealed class WindowSelector : DisposableReactiveObject, IWindowSelector
        {
            private IWindowHandle activeWindow;

            public IWindowHandle ActiveWindow
            {
                get => activeWindow;
                set => RaiseAndSetIfChanged(ref activeWindow, value);
            }

            public WindowMatchExpression TargetWindow { get; set; }

            public ImmutableArray<IWindowHandle> MatchingWindowList => throw new NotSupportedException();
            public IObservableList<IWindowHandle> WindowList => throw new NotSupportedException();
            public Predicate<IWindowHandle> WindowFilter { get; set; }
            public string WindowTitle { get; set; }
            public bool OnlyVisible { get; set; }
            public IWindowHandle ResolveByHandle(IntPtr hWnd) => throw new NotSupportedException();
            public IWindowHandle GetForegroundWindow() => throw new NotSupportedException();
            public bool IsIgnored(nint hWnd) => throw new NotSupportedException();
        }

        [Fact]
        public void TheTriggerIsActiveWhileTheSelectorMatchesAWindow()
        {
            var selector = new WindowSelector();
            using var trigger = new WinExistsTrigger(selector);

            selector.ActiveWindow = new TestWindow("Notepad", "notepad");
            Wait.Until(() => trigger.IsActive == true, "active while a window matches");

            selector.ActiveWindow = null;
            Wait.Until(() => trigger.IsActive == false, "inactive once no window matches");
        }
    }
}
