/*
 * Code-behind for a Blazor view bound to AuraEventLogViewerViewModel; it gives the markup a
 * mapping from an event's log level to a Bootstrap table row class.
 */
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace LorraLia.UI.EventViewer;

public partial class AuraEventLogViewer : BlazorReactiveComponent<AuraEventLogViewerViewModel>
{
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    public string ToBootstrapClass(FluentLogLevel logLevel)
    {
        // Critical shares the Error style, and any level not listed falls back to the same class
        // as Information.
        return logLevel switch
        {
            FluentLogLevel.Trace => "table-secondary",
            FluentLogLevel.Debug => "table-info",
            FluentLogLevel.Information => "table-success",
            FluentLogLevel.Warning => "table-warning",
            FluentLogLevel.Error => "table-danger",
            FluentLogLevel.Critical => "table-danger",
            _ => "table-success"
        };
    }
}
