/*
 * Backs a Blazor component for folder sync state, with an untyped data context. It finds share
 * metadata only when the data context is a FolderEditorViewModel whose sync object has local
 * metadata, and yields null otherwise. It formats the age of the last upload from the injected
 * clock. The selected path and the local-metadata toggle are plain settable state.
 */
namespace LorraLia.UI.Sync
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
    
    public partial class AuraFolderSyncComponent : TordaLor.Blazor.BlazorReactiveComponent
    {
        [Inject()]
        public TordaLor.IClock Clock { get; init; }
        [Inject()]
        public AntDesign.INotificationService NotificationService { get; init; }
        public string SelectedPath { get; set; }
        public bool ShowLocalMetadata { get; set; }
        /// <summary>
        /// Each ?. stops at the first null. A different data context type, a null Sync or a null
        /// LocalMetadata all give null instead of throwing.
        /// </summary>
        public LorraLia.Shared.Sharing.ShareInfoMetadata Metadata => (DataContext as LorraLia.UI.FolderEditor.FolderEditorViewModel)?.Sync?.LocalMetadata;
        /// <summary>
        /// Gives null when there is no metadata or the upload timestamp is default. Otherwise it
        /// gives whole days since the upload, rounded by F0: 2.6 days becomes "3 day(s) old".
        /// </summary>
        public string ShareAge => Metadata == null || Metadata.UploadTimestamp == default ? null : $"{(Clock.UtcNow - Metadata.UploadTimestamp.UtcDateTime).TotalDays:F0} day(s) old";
    }
}
