/*
 * Backs a Blazor editor for pack configuration, bound to an IPackConfigEditorContext data context.
 * It builds one FluentValidation validator per instance and exposes a command that opens a folder
 * picker against the current data context. The picker service is filled by property injection
 * after construction, so the command reads it only when it runs. The parent can pass a read-only
 * flag as a parameter.
 */
namespace LorraLia.UI.Sharing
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
    
    public partial class PackConfigEditor : TordaLor.Blazor.BlazorReactiveComponent<LorraLia.Shared.Sharing.IPackConfigEditorContext>
    {
        public PackConfigEditor()
        {
            // The lambda looks up FolderBrowserDialog and DataContext only when the command runs,
            // because injected properties are still null while the constructor executes.
            PickTargetDirectoryCommand = CommandWrapper.Create(() => FolderBrowserDialog.PickTargetDirectory(DataContext));
        }

        /// <summary>
        /// The private setters mean only this component assigns the edit context and the message
        /// store that form validation works with.
        /// </summary>
        public Microsoft.AspNetCore.Components.Forms.ValidationMessageStore ValidationMessage { get; private set; }
        public Microsoft.AspNetCore.Components.Forms.EditContext EditContextRef { get; private set; }
        /// <summary>
        /// The initializer runs once per instance, so each editor gets its own validator from
        /// PackConfigValidation.CreateValidator.
        /// </summary>
        public FluentValidation.InlineValidator<LorraLia.Shared.Sharing.IPackConfigEditorContext> PackConfigValidator { get; } = PackConfigValidation.CreateValidator();
        [Parameter()]
        public bool IsReadOnly { get; set; }
        public TordaLor.Scaffolding.ICommandWrapper PickTargetDirectoryCommand { get; }
        [Inject()]
        public LorraLia.Blazor.Shared.Services.IBlazorFolderBrowserDialog FolderBrowserDialog { get; init; }
    }
}
