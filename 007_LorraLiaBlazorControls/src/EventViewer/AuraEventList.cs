/*
 * Renders the event log as a virtualized, non-selectable list of AuraEventRowContent rows, fed by
 * the data source's EventLog change stream. The data source's static and dynamic filters are
 * passed through as the list's two item filters. The pause flag controls whether the list keeps
 * scrolling to the newest entry.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DynamicData;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Rendering;
using TordaLor.Scaffolding;
#pragma warning disable ASP0006

namespace LorraLia.Blazor.Controls.EventViewer
{
    public class AuraEventList : BlazorReactiveComponent<IAuraEventDataSource>
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The container pairs each EventLogRecord with one AuraEventRowContent component,
            // which renders the row.
            var componentType = typeof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>);
            __builder.OpenComponent(1, componentType);
            
            __builder.AddComponentParameter(1, nameof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>.CanSelect), false);
            // While paused, StickyEnd is false, so new entries do not pull the view to the end.
            __builder.AddComponentParameter(2, "StickyEnd", !Model.IsPaused);
            __builder.AddComponentParameter(3, "IsScrollOptimized", true);
            __builder.AddComponentParameter(4, nameof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>.IsFluentList), true);
            // The fixed height of 24 is passed as a float, and scroll optimization relies on it to
            // place rows.
            __builder.AddComponentParameter(5, "RowHeight", 24f);
            // Updates are observed on the task pool, so list changes are delivered there, not on the
            // producer's thread.
            __builder.AddComponentParameter(6, nameof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>.ItemsSourceBinding), Model.EventLog.Connect().ObserveOn(TaskPoolScheduler.Default));
            // Both filter delegates are read from the model at each render, so the container
            // receives whatever instances the model holds at that time.
            __builder.AddComponentParameter(7, nameof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>.ItemsSourceFilter), Model.StaticFilter);
            __builder.AddComponentParameter(8, nameof(SelectableComponentContainer<EventLogRecord, AuraEventRowContent>.ItemsSourceFilter2), Model.DynamicFilter);
            __builder.CloseComponent();
        }
    }
}
