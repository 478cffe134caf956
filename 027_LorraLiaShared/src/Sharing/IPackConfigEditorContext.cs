/*
 * Bindable settings for producing a pack: target directory, application name, extra arguments, the
 * pack enums and nullable overrides. It exposes PropertyChanged for binding, and SavePreset and
 * LoadPreset convert the settings to and from a PackAurasConfig.
 */
using System.ComponentModel;
using TordaLor.IO;

namespace LorraLia.Shared.Sharing;

public interface IPackConfigEditorContext : INotifyPropertyChanged
{
    OSPath TargetDirectory { get; set; }

    string ApplicationName { get; set; }

    string AdditionalCommandLineArguments { get; set; }

    PackConfigurationType ConfigurationType { get; set; }

    PackCompatibilityType ClientVersionType { get; set; }

    PackApplicationIconType ApplicationIconType { get; set; }
    
    PackAurasPackingMode PackingMode { get; set; }

    PackScriptCompilationMode ScriptCompilationMode { get; set; }

    PackScriptProtectionMode ScriptProtectionMode { get; set; }
    
    PackDistributionPolicy DistributionPolicy { get; set; }

    /// <summary>
    /// Each bool? has three states, so null can be told apart from an explicit true or false.
    /// </summary>
    bool? OverridePhantomIsEnabled { get; set; }
    
    bool? OverrideCheckForUpdates { get; set; }
    
    bool? OverrideAutoSelectDataSource { get; set; }

    bool? OverridePauseAurasWhenWindowIsActive { get; set; }

    bool? OverrideSafeMode { get; set; }
    
    bool? OverrideStartMinimized { get; set; }
    
    bool? OverrideMinimizeToTray { get; set; }

    bool? EnableComputerVision { get; set; }
    
    bool? EnableInputSimulation { get; set; }

    PackAurasConfig SavePreset();

    void LoadPreset(PackAurasConfig preset);
}
