using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor
{
    public partial class ScriptPropertyEditorSearchBar
    {
        private readonly CompositeDisposable disposables = new();
        private readonly SearchTextState windowService = new();
        private readonly Subject<string> throttledInput = new();
        private IDisposable throttle;

        /// <summary>
        /// Typed text goes through the throttle; only the last text of a burst reaches
        /// FilterTextChanged.
        /// </summary>
        private void ProcessSearchInput(string text)
        {
            throttledInput.OnNext(text);
        }

        private void ResetThrottle()
        {
            DisposeThrottle();
            throttle = throttledInput
                .Throttle(TimeSpan.FromMilliseconds(Math.Max(0, InputThrottleMs)))
                .Subscribe(text => InvokeAsync(() => FilterTextChanged.InvokeAsync(text)));
        }

        private void DisposeThrottle()
        {
            throttle?.Dispose();
            throttle = null;
        }

        /// <summary>
        /// The text of the search box: SearchTextInput reports what the user types, CurrentText
        /// holds the text shown, also when it is set from outside.
        /// </summary>
        private sealed class SearchTextState
        {
            private readonly Subject<string> searchTextInput = new();

            public IObservable<string> SearchTextInput => searchTextInput;

            public BehaviorSubject<string> CurrentText { get; } = new(string.Empty);

            public void SetSearchText(string text)
            {
                CurrentText.OnNext(text);
                searchTextInput.OnNext(text);
            }

            public void SetSearchTextWithoutChangingTracker(string text)
            {
                CurrentText.OnNext(text);
            }
        }
    }
}
