using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reactive.Linq;

namespace LorraLia.UI.EventViewer;

/// <summary>
/// Registered as the tab title view of the secondary panel.
/// </summary>
[BlazorView(ViewTypeKey = "SecondaryPanelTabTitle")]
public partial class AuraEventLogViewerTitle : BlazorReactiveComponent<AuraEventLogViewerViewModel>
{
}
