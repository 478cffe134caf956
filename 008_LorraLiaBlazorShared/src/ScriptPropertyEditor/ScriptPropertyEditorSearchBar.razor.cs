/*
 * Search bar that keeps a window service's search text in step with the bound FilterText
 * parameter. On init it subscribes ProcessSearchInput to the service's SearchTextInput stream.
 * Each parameter set pushes a differing FilterText into the service and then resets the throttle.
 * Dispose takes down the throttle first and then the subscriptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor
{
    public partial class ScriptPropertyEditorSearchBar : ComponentBase, IDisposable
    {
        [Parameter]
        public string FilterText { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<string> FilterTextChanged { get; set; }

        [Parameter]
        public int InputThrottleMs { get; set; } = 250;

        [Parameter]
        public string Placeholder { get; set; } = "Search";

        [Parameter]
        public string TestId { get; set; } = string.Empty;

        [Parameter]
        public string ClearButtonTestId { get; set; } = string.Empty;

        [Parameter]
        public string RefreshButtonTestId { get; set; } = string.Empty;

        [Parameter]
        public bool IsRefreshing { get; set; }

        [Parameter]
        public EventCallback OnRefresh { get; set; }

        [Parameter]
        public string RefreshTooltip { get; set; } = "Refresh nuget package metadata";

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Storing the subscription in disposables lets Dispose end it along with the
            // component.
            windowService.SearchTextInput.Subscribe(ProcessSearchInput).AddTo(disposables);
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // The service is written only when the texts differ, so a parameter set that echoes
            // the current text makes no call.
            if (windowService.CurrentText.Value != FilterText)
            {
                windowService.SetSearchTextWithoutChangingTracker(FilterText);
            }

            // Runs on every parameter set, including when FilterText already matched the service
            // text.
            ResetThrottle();
        }

        public void Dispose()
        {
            // The throttle is released before the disposables bag.
            DisposeThrottle();
            disposables.Dispose();
        }
    }
}
