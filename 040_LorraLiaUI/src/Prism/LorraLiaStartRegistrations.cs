using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandLine;
using LorraLia.AdvancedAuras.Prism;
using LorraLia.Blazor.Shared.Services;
using LorraLia.BehaviorTree.Prism;
using LorraLia.Blazor.Controls.Prism;
using LorraLia.Blazor.Shared.Prism;
using LorraLia.BlazorAuras.Overlays.WebUI.Prism;
using LorraLia.DefaultAuras.Prism;
using LorraLia.Controls.Prism;
using LorraLia.CsScriptAuras.Prism;
using LorraLia.FileNexus.Scaffolding;
using LorraLia.FileNexus.Services;
using LorraLia.Loader.Hub;
using LorraLia.Loader.Prism;
using LorraLia.Loader.Services;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Prism;
using LorraLia.NetworkAuras.Prism;
using LorraLia.OpenCVAuras.Prism;
using LorraLia.Repl.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Prism;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraEditor;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Core;
using LorraLia.UI.EventViewer;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Sharing.Services;
using LorraLia.UI.Sharing.ViewModels;
using LorraLia.Shared.Sharing.Services;
using LorraLia.Shared.Bindings;
using LorraLia.Web.Repl.Prism;
using LorraLia.Zenvato.Prism;
using AntDesign;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor.Prism;
using TordaLor.Modularity;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Squirrel.Prism;
using Unity;
using Unity.Extension;
using WindowsHook;

namespace LorraLia.UI.Prism;

/// <summary>
/// The program's own registrations, added by App after the core ones (046 CommonRegistrations, 049
/// WpfCommonRegistrations): the shared aura services and the settings file, then the parts listed as the module
/// configuration and loaded through it; modules named by --moduleBlacklist stay out. At the end the aura tree is
/// loaded from the data folder and its auras run. Tests build their container through this class.
/// </summary>
public sealed class LorraLiaStartRegistrations : UnityContainerExtension
{
    /// <summary>
    /// The program's settings file (ConfigProviderFromFile) in the data folder.
    /// </summary>
    public const string ConfigFileName = "config.json";

    private readonly string[] arguments;

    public LorraLiaStartRegistrations(string[] arguments)
    {
        this.arguments = arguments ?? Array.Empty<string>();
    }

    protected override void Initialize()
    {
        var options = ParseOptions(arguments);
        var blacklistManager = new ModuleBlacklistManager(options.ModuleBlacklist);
        Container.RegisterInstance<IModuleBlacklistManager>(blacklistManager);
        Container.RegisterSingleton<AuraRegistrator>()
            .RegisterFactory<IAuraRegistrator>(x => x.Resolve<AuraRegistrator>())
            .RegisterFactory<IAuraObjectFactory>(x => x.Resolve<AuraRegistrator>())
            .RegisterSingleton<IEyeEntityFactory, EyeEntityFactory>()
            .RegisterSingleton<IAuraEventLoggingService, AuraEventLoggingService>()
            .RegisterSingleton<IWindowHandleProvider, WindowHandleProvider>()
            .RegisterSingleton<IWindowListProvider, WindowListProvider>()
            .RegisterType<IWindowSelector, WindowSelector>()
            .RegisterType<IAuraListStateEvaluator, AuraListStateEvaluator>()
            .RegisterSingleton<ILifecycleEventsProvider, LifecycleEventsProvider>()
            .RegisterInstance<IFactory<IKeyboardMouseEvents>>(KeyboardMouseEventsFactory.System, new KeyboardMouseEventsFactory(Hook.GlobalEvents))
            .RegisterInstance<IFactory<IKeyboardMouseEvents>>(KeyboardMouseEventsFactory.Application, new KeyboardMouseEventsFactory(Hook.AppEvents))
            .RegisterFactory<ConfigProviderFromFile>(
                x => new ConfigProviderFromFile(Path.Combine(x.Resolve<IAppArguments>().AppDataDirectory, ConfigFileName), x.Resolve<IConfigSerializer>()),
                FactoryLifetime.Singleton)
            .RegisterFactory<IConfigProvider>(x => x.Resolve<ConfigProviderFromFile>())
            .RegisterType(typeof(IConfigProvider<>), typeof(ConfigProviderFromFile<>))
            .RegisterSingleton<IAuraTreeFileReaderWriterV1, AuraTreeFileReaderWriterV1>()
            .RegisterSingleton<IEyePropertiesFileAccessorV1<EyeItemProperties>, EyePropertiesFileAccessorV1>()
            .RegisterSingleton<EyeSharedServices>()
            .RegisterFactory<IEyeSharedServices>(x => x.Resolve<EyeSharedServices>());
        Container.RegisterLorraLiaSharedConfigSerializerConverters();
        var registrator = Container.Resolve<IAuraRegistrator>();
        registrator.Register<EyeAura>();
        registrator.Register<EyeFolder>();
        registrator.Register<EyeBehaviorTree>();

        // The licence state and the hub login popup stay here, outside the modules --moduleBlacklist can drop.
        Container.RegisterSingleton<ISecurityTokenProvider, SecurityTokenProvider>()
            .RegisterSingleton<ILicenseAccessor, LicenseAccessor>()
            .RegisterSingleton<IEyeHubConnectionPopup, EyeHubConnectionPopup>();

        // Sharing: the share server of the settings (ShareProviderConfig), the export, import and pack screens (tabs of
        // the main window) and the IPC pipe that hands import links to the import screen.
        Container.RegisterSingleton<IShareProvider, ShareProvider>()
            .RegisterSingleton<ExportMessageBoxViewModel>()
            .RegisterFactory<IExportMessageBoxViewModel>(x => x.Resolve<ExportMessageBoxViewModel>())
            .RegisterSingleton<IImportMessageBoxViewModel, ImportMessageBoxViewModel>()
            .RegisterSingleton<IImportWindowDisplayer, ImportWindowDisplayer>()
            .RegisterSingleton<IExportWindowDisplayer, ExportWindowDisplayer>()
            .RegisterSingleton<PackMessageBoxViewModel>()
            .RegisterFactory<IPackMessageBoxViewModel>(x => x.Resolve<PackMessageBoxViewModel>())
            .RegisterSingleton<IPackWindowDisplayer, PackWindowDisplayer>()
            .RegisterSingleton<ImportLinkListener>();

        // The bindings editor of the main window: the bindable properties of a type, and its own tree to pick a source.
        Container.RegisterSingleton<IBindablePropertyRepository, BindablePropertyRepository>()
            .RegisterType<IWebAuraTreeAdapter, LorraLia.UI.AuraTree.ViewModels.WebAuraTreeAdapter>();

        // The errors editor that views inject to list an item's errors (e.g. 011's script synchronizer view).
        Container.RegisterType<LorraLia.Shared.ViewModels.IHasErrorsEditor, LorraLia.UI.Core.ViewModels.HasErrorsEditor>();

        var modules = new PrismModulesConfig
        {
            Modules = new List<DiscoveredPrismModuleInfo>
            {
                PrismModuleLoader.Describe<UpdaterRegistrations>(),
                PrismModuleLoader.Describe<NativeRegistrations>(),
                PrismModuleLoader.Describe<LoaderSharedModule>(),
                PrismModuleLoader.Describe<LoaderRegistrations>(),
                PrismModuleLoader.Describe<RegistratorsExtension>(),
                PrismModuleLoader.Describe<ReplExtensions>(),
                PrismModuleLoader.Describe<BlazorControlsModule>(),
                PrismModuleLoader.Describe<BlazorSharedRegistrations>(),
                PrismModuleLoader.Describe<BehaviorTreeRegistrations>(),
                PrismModuleLoader.Describe<ComplexAurasRegistrations>(),
                PrismModuleLoader.Describe<DefaultAurasRegistrations>(),
                PrismModuleLoader.Describe<AdvancedAurasRegistrations>(),
                PrismModuleLoader.Describe<NetworkAurasRegistrations>(),
                PrismModuleLoader.Describe<ZenvatoRegistrations>(),
                PrismModuleLoader.Describe<EyeControlsRegistrations>(),
                PrismModuleLoader.Describe<WebUIOverlayRegistrations>(),
                PrismModuleLoader.Describe<CsScriptAurasRegistrations>(),
                PrismModuleLoader.Describe<OpenCvAurasRegistrations>(),
            }
        };
        new PrismModuleLoader(blacklistManager).LoadModules(Container, modules);

        // The resources that auras name by reference (e.g. an image overlay's image) are kept in the data folder (015's
        // LocalFileStorage), the storage the materialization service (015's RegistratorsExtension) loads them from.
        var localStorage = LocalFileStorage.ForDataFolder(new DirectoryInfo(Container.Resolve<IAppArguments>().AppDataDirectory));
        Container.RegisterInstance<ILocalResourceRefStorage>(localStorage);
        Container.Resolve<IResourceRefStorageRegistrator>().RegisterStorage(localStorage);

        BlazorServiceCollection.Instance.AddRepl(Container);
        BlazorServiceCollection.Instance.AddWpfBlazorWebView();
        BlazorServiceCollection.Instance.AddAntDesign();
        BlazorServiceCollection.Instance.AddScoped<IJsPoeBlazorUtils, JsPoeBlazorUtils>();
        BlazorServiceCollection.Instance.AddScoped<IAuraNotificationService, AuraNotificationService>();
        Container.RegisterType<IBlazorWindowController, BlazorWindowController>();
        Container.RegisterSingleton<IBlazorViewRepository, BlazorViewRepository>();
        Container.Resolve<IBlazorViewRepository>().RegisterViewType(typeof(AuraEventLogViewer));
        Container.Resolve<IBlazorViewRepository>().RegisterViewType(typeof(AuraVariablesEditor));

        // The start is over: AppStarted is raised, then the aura tree is read from the data folder and its auras run.
        Container.Resolve<ILifecycleEventsProvider>();
        Container.Resolve<EyeSharedServices>().Load();
        var importLinkListener = Container.Resolve<ImportLinkListener>();
        if (ImportLinkListener.FindLink(arguments) != null)
        {
            importLinkListener.Import(arguments);
        }
    }

    /// <summary>
    /// The program's own options (LorraLiaAppOptions) from the same command line; the core options were read by
    /// ApplicationBase, other arguments are left alone.
    /// </summary>
    private static LorraLiaAppOptions ParseOptions(string[] args)
    {
        using var parser = new Parser(settings =>
        {
            settings.IgnoreUnknownArguments = true;
            settings.CaseSensitive = false;
            settings.AutoHelp = false;
            settings.AutoVersion = false;
        });
        return parser.ParseArguments<LorraLiaAppOptions>(args) switch
        {
            Parsed<LorraLiaAppOptions> parsed => parsed.Value,
            NotParsed<LorraLiaAppOptions> notParsed => throw new ArgumentException($"Invalid command line: {string.Join(" ", args)}, errors: {string.Join(", ", notParsed.Errors.Select(x => x.Tag))}"),
            _ => new LorraLiaAppOptions()
        };
    }
}
