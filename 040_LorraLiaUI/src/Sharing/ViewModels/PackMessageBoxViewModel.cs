using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AntDesign;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Sharing;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism;
using LorraLia.UI.Prism.Modularity;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Sharing.ViewModels;

/// <summary>
/// Packs the item of the main window (Source: an aura, a tree or a folder with everything under it; or the items
/// handed to IPackWindowDisplayer) into a standalone copy of the program in the editor context's TargetDirectory:
/// the program's folder, its data folder (Data: the aura tree in Data/Auras, the settings in Data/config.json) and
/// "{ApplicationName}.cmd", which starts the copy over that data folder with the additional arguments
/// (PackedExecutable). This is a plain packer: no archive, icon, script compilation or protection.
/// </summary>
public sealed class PackMessageBoxViewModel : DisposableReactiveObject, IPackMessageBoxViewModel
{
    public const string DataFolderName = "Data";

    private readonly IEyeSharedServices sharedServices;
    private readonly IConfigSerializer configSerializer;
    private readonly IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor;
    private readonly ConfigProviderFromFile localSettings;
    private readonly ISubject<NotificationConfig> notifications = new Subject<NotificationConfig>();

    public PackMessageBoxViewModel(
        IEyeSharedServices sharedServices,
        IConfigSerializer configSerializer,
        IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor,
        ConfigProviderFromFile localSettings,
        Lazy<IExceptionReportingService> problemReporter)
    {
        this.sharedServices = sharedServices;
        this.configSerializer = configSerializer;
        this.fileAccessor = fileAccessor;
        this.localSettings = localSettings;
        EditorContext = new PackConfigEditorContext().AddTo(Anchors);
        PackCommand = CommandWrapper.Create(Pack);
        CloseCommand = CommandWrapper.Create(() => Source = null);
        ReportProblemCommand = CommandWrapper.Create(async () => await Task.Run(() => problemReporter.Value.ReportProblem()));

        this.WhenAnyValue(x => x.Source)
            .Subscribe(x =>
            {
                AuraTree = x == null ? null : ExportMessageBoxViewModel.ToTree(sharedServices, configSerializer, x);
                PackedExecutable = null;
                Error = null;
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// The item to pack, set by the main window from its selection.
    /// </summary>
    public IEyeItem Source { get; set; }

    /// <summary>
    /// The program folder copied into the pack: the folder of this program.
    /// </summary>
    public DirectoryInfo ProgramDirectory { get; set; } = new(Path.GetDirectoryName(typeof(PackMessageBoxViewModel).Assembly.Location)!);

    public string Error { get; private set; }

    public bool IsBusy { get; private set; }

    public int CurrentPage { get; set; }

    public LorraLia.Shared.Sharing.IPackConfigEditorContext EditorContext { get; }

    public ICommandWrapper CloseCommand { get; }

    public ICommandWrapper PackCommand { get; }

    public IObservable<NotificationConfig> Notifications => notifications;

    public ICommandWrapper ReportProblemCommand { get; }

    public AuraTreeConfig AuraTree { get; set; }

    public FileInfo PackedExecutable { get; private set; }

    public override string ToString() => "Pack";

    /// <summary>
    /// The items and, for folders, every item under them, as one tree.
    /// </summary>
    public void Show(IReadOnlyList<IEyeItem> items)
    {
        var tree = new AuraTreeConfig { Version = AuraTreeConfig.CurrentVersion };
        foreach (var (id, item) in items.SelectMany(x => ExportMessageBoxViewModel.ToTree(sharedServices, configSerializer, x).AuraList))
        {
            tree.AuraList[id] = item;
        }

        AuraTree = tree;
        PackedExecutable = null;
        Error = null;
    }

    private async Task Pack()
    {
        IsBusy = true;
        try
        {
            Error = null;
            PackedExecutable = null;
            var validation = PackConfigValidation.CreateValidator().Validate(EditorContext);
            if (!validation.IsValid)
            {
                throw new InvalidOperationException(string.Join(" ", validation.Errors.Select(x => x.ErrorMessage)));
            }

            var tree = AuraTree is { IsValid: true } ? AuraTree : throw new InvalidOperationException("Nothing to pack: select an item of the tree");
            var target = Directory.CreateDirectory(EditorContext.TargetDirectory.FullName);
            await Task.Run(() => CopyDirectory(ProgramDirectory, target));

            var dataDirectory = target.CreateSubdirectory(DataFolderName);
            var aurasFolder = new DirectoryInfo(Path.Combine(dataDirectory.FullName, EyeSharedServices.AurasFolderName));
            foreach (var item in tree.AuraList.Values)
            {
                await fileAccessor.Save(aurasFolder, false, configSerializer.Deserialize<EyeItemProperties>(item.Token.ToString()));
            }

            WriteSettings(new FileInfo(Path.Combine(dataDirectory.FullName, LorraLiaStartRegistrations.ConfigFileName)));
            var startFile = new FileInfo(Path.Combine(target.FullName, $"{EditorContext.ApplicationName}.cmd"));
            var executable = $"{typeof(PackMessageBoxViewModel).Assembly.GetName().Name}.exe";
            await File.WriteAllTextAsync(
                startFile.FullName,
                $"@start \"\" \"%~dp0{executable}\" --appDataDirectory \"%~dp0{DataFolderName}\" {EditorContext.AdditionalCommandLineArguments}\r\n");
            PackedExecutable = startFile;
            notifications.OnNext(new NotificationConfig { Message = $"Packed into {startFile.FullName}" });
        }
        catch (Exception e)
        {
            Error = e.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The settings of the pack: the local ones (CopyLocal) or none, then the overrides that are set (null leaves
    /// the setting as it is): the main window's own options, and all of them as PackClientConfigOverrides.
    /// </summary>
    private void WriteSettings(FileInfo settingsFile)
    {
        settingsFile.Delete();
        if (EditorContext.ConfigurationType == PackConfigurationType.CopyLocal && File.Exists(localSettings.ConfigFilePath))
        {
            localSettings.SaveToFile(settingsFile);
        }

        var settings = new ConfigProviderFromFile(settingsFile.FullName, configSerializer);
        var context = EditorContext;
        var mainWindow = settings.GetActualConfig<LorraLiaMainWindowConfig>();
        settings.Save(mainWindow with
        {
            StartMinimized = context.OverrideStartMinimized ?? mainWindow.StartMinimized,
            MinimizeToTray = context.OverrideMinimizeToTray ?? mainWindow.MinimizeToTray,
            PauseAurasWhenWindowIsActive = context.OverridePauseAurasWhenWindowIsActive ?? mainWindow.PauseAurasWhenWindowIsActive
        });
        settings.Save(new PackClientConfigOverrides
        {
            PhantomIsEnabled = context.OverridePhantomIsEnabled,
            CheckForUpdates = context.OverrideCheckForUpdates,
            AutoSelectDataSource = context.OverrideAutoSelectDataSource,
            PauseAurasWhenWindowIsActive = context.OverridePauseAurasWhenWindowIsActive,
            SafeMode = context.OverrideSafeMode,
            StartMinimized = context.OverrideStartMinimized,
            MinimizeToTray = context.OverrideMinimizeToTray
        });
    }

    /// <summary>
    /// The files are listed before the copy, so a target inside the program folder is not copied into itself.
    /// </summary>
    private static void CopyDirectory(DirectoryInfo source, DirectoryInfo target)
    {
        foreach (var file in source.GetFiles("*", SearchOption.AllDirectories))
        {
            var destination = new FileInfo(Path.Combine(target.FullName, Path.GetRelativePath(source.FullName, file.FullName)));
            destination.Directory!.Create();
            file.CopyTo(destination.FullName, true);
        }
    }
}
