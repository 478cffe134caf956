using System;
using System.Globalization;
using LorraLia.Controls.Overlay;
using LorraLia.Controls.Resources;
using LorraLia.Controls.Services;
using LorraLia.Controls.Services.Regions;
using LorraLia.Controls.Settings;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.UI;
using TordaLor.UI.CommonDialogs;
using TordaLor.UI.Converters;
using TordaLor.UI.Keyboard;
using TordaLor.UI.Localization;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace LorraLia.Controls.Prism;

public class EyeControlsRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        // Singleton lifetime gives one dialog provider for the container.
        Container.RegisterFactory<ICommonDialogProvider>((factory) => new CommonDialogProvider(), FactoryLifetime.Singleton);

        // Both interfaces resolve through to the concrete KeyboardShortcutServiceV1, so they share
        // its lifetime and instance.
        Container.RegisterFactory<IKeyboardShortcutService>((factory) => factory.Resolve<IKeyboardShortcutServiceV1>());
        Container.RegisterFactory<IKeyboardShortcutServiceV1>((factory) => factory.Resolve<KeyboardShortcutServiceV1>());
        
        // Factories without a FactoryLifetime run on every resolve, but returning a static
        // Instance still yields the same object each time.
        Container.RegisterFactory<IClientLanguageProvider>(factory => ClientLanguageProvider.Instance);
        Container.RegisterFactory<IAppArguments>(factory => AppArguments.Instance);
        Container.RegisterFactory<PerformanceTrackersManager>(factory => PerformanceTrackersManager.Instance);
        // A new emulator is made per resolve: the keyboard service is a singleton holding one
        // emulator, while each mouse emulator gets its own.
        Container.RegisterFactory<IInputEmulator>(factory => new InputEmulator());
        Container.RegisterFactory<IInputKeyboardService>(factory => new InputKeyboardService(factory.Resolve<IInputEmulator>()), FactoryLifetime.Singleton);
        Container.RegisterFactory<IInputMouseEmulator>(factory => new InputMouseEmulator(factory.Resolve<IInputEmulator>()));
        Container.RegisterFactory<IKeyboardLayoutChecker>(factory => KeyboardLayoutChecker.Instance, FactoryLifetime.Singleton);
        Container.RegisterFactory<ILocalizationManager>(factory => LocalizationManager.Instance);
        Container.RegisterFactory<IMouseMover>(factory => new MouseMover(), FactoryLifetime.Singleton);
        Container.RegisterFactory<IStackTraceReader>(factory => StackTraceReader.Instance);
        Container.RegisterFactory<IThumbnailSizeCalculator>(factory => new ThumbnailSizeCalculator(), FactoryLifetime.Singleton);
        Container.RegisterFactory<IUriOpener>(factory => UriOpener.Instance);
        Container.RegisterFactory<ResourceUpdaterWindowsApi2>(factory => ResourceUpdaterWindowsApi2.Instance, FactoryLifetime.Singleton);
        Container.RegisterFactoryAndInitialize(factory =>
        {
            var usageTrackingService = new FunctionUsageTrackingService(
                factory.Resolve<IAppArguments>(),
                factory.Resolve<ISchedulerProvider>(),
                factory.Resolve<ICrashService>(),
                factory.Resolve<IConfigProvider<CollectStatisticsConfig>>());
            return usageTrackingService;
        }, FactoryLifetime.Singleton);
        // The title prefix filter is applied once, when the singleton is created, so later changes
        // to the app arguments do not reach it.
        Container.RegisterFactory<IOverlayWindowController>(factory =>
        {
            var controller = new OverlayWindowController(factory.Resolve<IConfigProvider<OverlaySize>>());
            controller.FilterTitlePrefix(factory.Resolve<IAppArguments>().OverlayTitlePrefix);
            return controller;
        }, FactoryLifetime.Singleton);
        // Receives the same controller singleton that carries the title prefix filter.
        Container.RegisterFactory<IWindowTracker>(factory => new WindowTracker(
            factory.Resolve<IWindowHandleTracker>(),
            factory.Resolve<IOverlayWindowController>()), FactoryLifetime.Singleton);
        Container.RegisterFactory<IUiPropertiesProvider>(factory => new UiPropertiesProvider(factory.Resolve<IConfigProvider<UserInterfaceConfig>>()), FactoryLifetime.Singleton);
        Container.RegisterFactory<ITextureProvider>(factory => new TextureProvider(factory.Resolve<IConfigProvider<OverlayCaptureConfig>>()), FactoryLifetime.Singleton);
        Container.RegisterFactory<IRectangleConfigStore>(factory => new RectangleConfigStore(factory.Resolve<IConfigProvider<OverlaysConfig>>()), FactoryLifetime.Singleton);
        // Built from static tracker instances rather than from container registrations.
        Container.RegisterFactory<IFocusTracker>(factory => new FocusTracker(
            FocusedWindowTracker.Instance,
            RawInputManager.Instance), FactoryLifetime.Singleton);
        Container.RegisterFactory<IOverlayWindowMouseEventsManager>(factory => new OverlayWindowMouseEventsManager(
            factory.Resolve<IInstanceLockProvider>(),
            factory.Resolve<IUiPropertiesProvider>(),
            factory.Resolve<IWindowTracker>()), FactoryLifetime.Singleton);
        
        // Double to int casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2. Any
        // other target type gets the value back unchanged.
        Container.RegisterFactory<IBindingValueConverter>(
            factory =>
            {
                var instance = new BindingValueConverter(Container.Resolve<IAppArguments>());
                instance.AddConverter(
                    (double value, Type type, object parameter, CultureInfo culture) =>
                    {
                        if (value is double && type == typeof(int))
                        {
                            return (int)(double)value;
                        }

                        if (value is double && type == typeof(float))
                        {
                            return (float)(double)value;
                        }

                        return value;
                    });

                instance.AddConverter(
                    (int value, Type type, object parameter, CultureInfo culture) =>
                    {
                        if (value is int && type == typeof(double))
                        {
                            return (double)(int)value;
                        }

                        return value;
                    });

                instance.AddConverter(
                    (float value, Type type, object parameter, CultureInfo culture) =>
                    {
                        if (value is float && type == typeof(double))
                        {
                            return (double)value;
                        }

                        return value;
                    });

                return instance;
            }, FactoryLifetime.Singleton);
        Container.RegisterFactoryAndInitialize(factory => new TextureMetadataProvider(
            factory.Resolve<ITextureProvider>(),
            factory.Resolve<ISchedulerProvider>()), FactoryLifetime.Singleton);
    
        // Each of these two types gets one instance per container.
        Container.RegisterType<TextEditorSettings>(new ContainerControlledLifetimeManager());
        Container.RegisterType<PreloadedHighlightingsManager>(new ContainerControlledLifetimeManager());
    }
}
