#pragma warning disable 1591

namespace LorraLia.UI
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
    using Prism.Modularity;
    using LorraLia.UI.Prism.Modularity;
    using TordaLor.Modularity;
    using LorraLia.Shared;
    using TordaLor.Blazor.Controls;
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
    /// Holds no members of its own; it exists so the namespace imports listed above apply to every
    /// Razor component in this project. Adding a using here makes it visible to all components, so
    /// a name clash introduced here can break components that never reference the new namespace,
    /// and removing one can break any of them.
    /// </summary>
    public class _Imports : Microsoft.AspNetCore.Components.ComponentBase
    {
    }
}
#pragma warning restore 1591
