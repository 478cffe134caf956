/*
 * Backs a Blazor editor for pack templates, bound to the same IPackConfigEditorContext type as the
 * pack config editor. It keeps a list of preset files that starts empty, and works out the storage
 * folder from the injected app data directory each time it is read. Export and import commands
 * wrap the ExportPreset and ImportPreset methods. The import command takes the chosen FileInfo as
 * its argument. Injected notification, argument and serializer services are also available to the
 * component.
 */
namespace LorraLia.UI.Sharing
{
    #line hidden
    using System.Collections.Generic;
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
    
    public partial class PackTemplatesEditor : TordaLor.Blazor.BlazorReactiveComponent<LorraLia.Shared.Sharing.IPackConfigEditorContext>
    {
        public PackTemplatesEditor()
        {
            // The commands are bound here but run only later, once Blazor has filled the injected
            // properties they may depend on.
            ExportPresetCommand = CommandWrapper.Create(ExportPreset);
            ImportPresetCommand = CommandWrapper.Create<System.IO.FileInfo>(ImportPreset);
        }

        [Parameter()]
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Starts as a shared empty array rather than null, so it can be enumerated before any
        /// presets are loaded.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<System.IO.FileInfo> Presets { get; private set; } = System.Array.Empty<System.IO.FileInfo>();
        /// <summary>
        /// The PackPresets folder of the data folder.
        /// </summary>
        public System.IO.DirectoryInfo PresetsStorage => new(System.IO.Path.Combine(AppArguments.AppDataDirectory, "PackPresets"));
        public TordaLor.Scaffolding.ICommandWrapper ExportPresetCommand { get; }
        public TordaLor.Scaffolding.ICommandWrapper ImportPresetCommand { get; }
        [Inject()]
        public AntDesign.INotificationService NotificationService { get; init; }
        /// <summary>
        /// PresetsStorage reads AppDataDirectory from this service and builds a new DirectoryInfo
        /// on each access, so it must not be read before injection has set this property.
        /// </summary>
        [Inject()]
        public TordaLor.Modularity.IAppArguments AppArguments { get; init; }
        [Inject()]
        public TordaLor.Modularity.IConfigSerializer ConfigSerializer { get; init; }
    }
}
