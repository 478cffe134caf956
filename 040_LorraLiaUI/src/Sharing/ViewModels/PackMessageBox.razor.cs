/*
 * Backs a Blazor message box for packing, bound to an IPackMessageBoxViewModel. Its pack command
 * runs the view model's own pack command only after validation passes. The validator checks the
 * form's edit context and records problems in the message store, and a failed check ends the
 * command without packing. A second command opens a folder picker on the view model's nested
 * editor context, not on the view model itself.
 */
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
    
    [TordaLor.Blazor.Services.BlazorView]
    public partial class PackMessageBox : TordaLor.Blazor.BlazorReactiveComponent<IPackMessageBoxViewModel>
    {
        public PackMessageBox()
        {
            PackCommand = CommandWrapper.Create(async () =>
            {
                // Validate receives the edit context and the message store. When it returns false,
                // nothing is packed and the command finishes without error.
                if (PackConfigValidator.Validate(EditContextRef, ValidationMessage))
                {
                    // This is awaited, so the async lambda completes only after the view model's
                    // pack command has finished.
                    await DataContext.PackCommand.ExecuteAsync();
                }
            });
            // This passes EditorContext rather than DataContext, matching PackConfigEditor, which
            // hands the same picker method an IPackConfigEditorContext.
            PickTargetDirectoryCommand = CommandWrapper.Create(() => FolderBrowserDialog.PickTargetDirectory(DataContext.EditorContext));
        }

        public Microsoft.AspNetCore.Components.Forms.ValidationMessageStore ValidationMessage { get; private set; }
        public Microsoft.AspNetCore.Components.Forms.EditContext EditContextRef { get; private set; }
        public TordaLor.Scaffolding.ICommandWrapper PackCommand { get; }
        /// <summary>
        /// Created once per instance and used by PackCommand before every pack attempt.
        /// </summary>
        public FluentValidation.InlineValidator<LorraLia.Shared.Sharing.IPackConfigEditorContext> PackConfigValidator { get; } = PackConfigValidation.CreateValidator();
        public TordaLor.Scaffolding.ICommandWrapper PickTargetDirectoryCommand { get; }
        [Inject()]
        public LorraLia.Blazor.Shared.Services.IBlazorFolderBrowserDialog FolderBrowserDialog { get; init; }
    }
}
