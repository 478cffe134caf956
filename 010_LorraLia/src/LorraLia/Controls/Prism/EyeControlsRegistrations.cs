using System;
using System.Reactive.Concurrency;
using System.Globalization;
using LorraLia.Controls.Models;
using LorraLia.Controls.Overlay;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.Controls.Services;
using LorraLia.Controls.Services.Regions;
using LorraLia.Controls.Settings;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.UI;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace LorraLia.Controls.Prism;

public class EyeControlsRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        // Factories without a FactoryLifetime run on every resolve, but returning a static
        // Instance still yields the same object each time. The start (ApplicationBase) registers the arguments it
        // parsed; they are not replaced.
        if (!Container.IsRegistered<IAppArguments>())
        {
            Container.RegisterFactory<IAppArguments>(factory => AppArguments.Instance);
        }
        // The title prefix filter is applied once, when the singleton is created, so later changes
        // to the app arguments do not reach it.
        Container.RegisterFactory<IOverlayWindowController>(factory =>
        {
            var controller = new OverlayWindowController(
                factory.Resolve<IWindowTracker>("OverlayWindow"),
                factory.Resolve<IScheduler>(WellKnownSchedulers.UI));
            controller.FilterTitlePrefix(factory.Resolve<IAppArguments>().OverlayTitlePrefix);
            return controller;
        }, FactoryLifetime.Singleton);
        // The program's main window (its title) and the overlay windows (the title prefix the controller gives them).
        Container.RegisterFactory<IWindowTracker>("Main", factory => new WindowTracker(
            new StringPrefixMatcher(factory.Resolve<IAppArguments>().AppTitle)), FactoryLifetime.Singleton);
        Container.RegisterFactory<IWindowTracker>("OverlayWindow", factory => new WindowTracker(
            new StringPrefixMatcher(factory.Resolve<IAppArguments>().OverlayTitlePrefix)), FactoryLifetime.Singleton);
        Container.RegisterType<IComplexPositionModel, ComplexPositionModel>();
        Container.RegisterType<IAuraOverlayWindowViewModel, AuraOverlayWindowViewModel>();
        Container.RegisterSingleton<AuraOverlaysController>();
    
        // One instance per container.
        Container.RegisterType<TextEditorSettings>(new ContainerControlledLifetimeManager());
    }
}
