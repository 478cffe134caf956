/*
 * Decides whether a tracked window qualifies by testing its title against the injected string
 * matcher.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public TitleWindowMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        /// <summary>
        /// No other window property is consulted, so all matching rules live in the supplied
        /// IStringMatcher.
        /// </summary>
        public bool IsMatch(IWindowHandle window)
        {
            return titleMatcher.IsMatch(window.Title);
        }
    }
}
