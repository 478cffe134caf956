/*
 * Declares a Blazor component for the on-screen overlay, typed to an OnScreenOverlayContent data
 * context through the generic reactive component base. The class adds no members of its own, so
 * its behaviour comes from that base type and the content object bound to it. The #line hidden and
 * #line default directives keep the long using block out of debugger line mapping.
 */
namespace LorraLia.UI.ScreenOverlay
{
    #line hidden
    using System.Net.Http;
    using System.Net.Http.Json;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.JSInterop;
    using LorraLia.UI;
    using LorraLia.Web.Shared;
    using AntDesign;
    using Prism;
    using TordaLor;
    using LorraLia.Web.Shared.Scaffolding;
    using TordaLor.Scaffolding;
    using TordaLor.Blazor.Wpf;
    using LorraLia.UI.Updater;
    using Microsoft.AspNetCore.Components.Server;
    using LorraLia.Shared.Sharing;
    using LorraLia.UI.ScreenOverlay;
    using LorraLia.Shared.ScreenOverlay;
    using LorraLia.UI.Sync;
    using LorraLia.UI.Sharing;
    using LorraLia.UI.Sharing.ViewModels;
    using LorraLia.Shared.Services;
    using System.Runtime.CompilerServices;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Threading;
    using System.Reactive.Threading.Tasks;
    using System.Reactive.Disposables;
    
    #line default
    #line hidden
    
    /// <summary>
    /// The type argument makes DataContext an OnScreenOverlayContent, so the component can reach
    /// its web view host, canvas and redraw stream.
    /// </summary>
    public class OnScreenOverlayComponent : TordaLor.Blazor.BlazorReactiveComponent<OnScreenOverlayContent>
    {
    }
}
