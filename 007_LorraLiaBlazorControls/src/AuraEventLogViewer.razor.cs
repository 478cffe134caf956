/*
 * Code-behind for the event log viewer. On each parameter update it makes sure a view model
 * exists, building one over a child of the component's Container, and it gives the markup a
 * Bootstrap text colour class for each log level.
 */
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace LorraLia.Blazor.Controls
{
    public partial class AuraEventLogViewer : BlazorReactiveComponent<AuraEventLogViewerViewModel>
    {
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // The ??= keeps any view model that is already set, so later parameter updates reuse
            // it and do not create a new child container each time.
            ViewModel ??= new AuraEventLogViewerViewModel(Container.CreateChildContainer());
        }
        
        public string ToBootstrapClass(FluentLogLevel logLevel)
        {
            switch (logLevel)
            {
                case FluentLogLevel.FATAL:
                    return "text-danger";
                case FluentLogLevel.ERROR:
                    return "text-danger";
                case FluentLogLevel.WARN:
                    return "text-warning";
                case FluentLogLevel.INFO:
                    return "text-info";
                case FluentLogLevel.DEBUG:
                    return "text-secondary";
                case FluentLogLevel.TRACE:
                    return "text-primary";
                // Any level not listed above gets an empty class, so its text keeps the default
                // colour.
                default:
                    return "";
            }
        }
    }
}
