namespace LorraLia.UI.Sharing.ViewModels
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
    /// Renders an IExportMessageBoxViewModel through the generic base and declares no members, so
    /// all data and actions shown in the box come from the view model. The markup binds to that
    /// interface by member name, so renaming or removing an interface member breaks the markup
    /// rather than this file. Any state the box needs belongs on the view model, not here.
    /// </summary>
    [TordaLor.Blazor.Services.BlazorView]
    public partial class ExportMessageBox : TordaLor.Blazor.BlazorReactiveComponent<IExportMessageBoxViewModel>
    {
    }
}
