/*
 * View-model contract for an export dialog that publishes an aura tree, updates a share, saves it
 * to a file, copies it to the clipboard or reports a problem. It exposes busy, authentication and
 * error state, a notification stream, share metadata, missing linked auras, content size and a
 * page index.
 */
using System;
using System.Threading.Tasks;
using AntDesign;
using ByteSizeLib;
using LorraLia.Shared.Sharing;
using LorraLia.UI.Core;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Sharing.ViewModels;

public interface IExportMessageBoxViewModel : IWindowViewModel, IHasError
{
    string PublicationUri { get; set; }

    /// <summary>
    /// What went wrong in the last command, null when it succeeded.
    /// </summary>
    string Error { get; }

    ICommandWrapper ShareCommand { get; }
    ICommandWrapper UpdateShareCommand { get; }
    IObservable<NotificationConfig> Notifications{ get; }

    ICommandWrapper FindLinkedAurasCommand { get; }

    ICommandWrapper SaveToFileCommand { get; }

    ICommandWrapper CopyToClipboardCommand { get; }

    ICommandWrapper CloseCommand { get; }

    ICommandWrapper ReportProblemCommand { get; }

    AuraTreeConfig AuraTree { get; set; }

    OverlayAuraProperties[] MissingLinkedAuras { get; }

    ShareInfoMetadata ShareInfo { get; }

    bool HasMissingLinkedAuras { get; }
    
    bool IsBusy { get; }
    
    bool IsAuthenticated { get; }
    
    ByteSize ContentSize { get; }
    
    int CurrentPage { get; set; }
    
    Version AppVersion { get; }

    /// <summary>
    /// Uploads the given tree and returns the resulting share metadata; shareId is nullable, so a
    /// call may pass no existing id.
    /// </summary>
    Task<ShareInfoMetadata> Share(AuraTreeConfig dataToUpload, AuraShareId? shareId);
}
