/*
 * Contracts for packing auras into an executable file: an editor context of target directory,
 * name, configuration, compatibility, icon and optional overrides, and a dialog view model with
 * pack, close and report commands, notifications, busy and error state.
 */
using System;
using System.ComponentModel;
using System.IO;
using AntDesign;
using LorraLia.Shared.Sharing;
using LorraLia.UI.Prism.Modularity;
using TordaLor.IO;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Sharing.ViewModels;

public interface IPackConfigEditorContext : INotifyPropertyChanged
{
    OSPath TargetDirectory { get; set; }
    
    string ApplicationName { get; set; }

    PackConfigurationType ConfigurationType { get; set; }

    PackCompatibilityType ClientVersionType { get; set; }

    PackApplicationIconType ApplicationIconType { get; set; }

    bool? OverridePhantomIsEnabled { get; set; }

    bool? OverrideCheckForUpdates { get; set; }

    bool? OverridePauseAurasWhenWindowIsActive { get; set; }

    bool? OverrideSafeMode { get; set; }

    /// <summary>
    /// SavePreset and LoadPreset move the editor's settings to and from a PackAurasConfig.
    /// </summary>
    PackAurasConfig SavePreset();

    void LoadPreset(PackAurasConfig preset);
}

public interface IPackMessageBoxViewModel : IWindowViewModel, IDisposableReactiveObject, IHasError
{
    bool IsBusy { get; }

    /// <summary>
    /// What went wrong in the last pack, null when it succeeded.
    /// </summary>
    string Error { get; }
    
    int CurrentPage { get; set; }

    /// <summary>
    /// The fully qualified LorraLia.Shared.Sharing type is a different interface from the
    /// IPackConfigEditorContext declared in this namespace.
    /// </summary>
    LorraLia.Shared.Sharing.IPackConfigEditorContext EditorContext { get; }

    ICommandWrapper CloseCommand { get; }

    ICommandWrapper PackCommand { get; }

    IObservable<NotificationConfig> Notifications { get; }

    ICommandWrapper ReportProblemCommand { get; }

    AuraTreeConfig AuraTree { get; set; }
    
    /// <summary>
    /// FileInfo for the executable the pack produced.
    /// </summary>
    FileInfo PackedExecutable { get; }
}
