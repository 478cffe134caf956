using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Controls.Overlay.ViewModels;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using Unity;
using Unity.Lifetime;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    /// <summary>
    /// Body of a WebUI overlay, shown in its overlay window: the page its project compiles to (ViewType), with the
    /// overlay as the page's DataContext; drawn again when a build changes ViewType. The page's [Dependency] members
    /// (the overlay's context and the scripting APIs over it) are filled as a script's are, from a child container
    /// that holds the overlay's context, when the renderer makes the page, before it first renders.
    /// </summary>
    [BlazorView(DataContextType = typeof(IWebUIAuraOverlay), ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
    public partial class WebUIAuraOverlayBodyComponent : BlazorReactiveComponent<IWebUIAuraOverlay>
    {
        private readonly SerialDisposable pageContainer = new();

        [Inject]
        public IUnityContainer Container { get; init; }

        public RenderFragment Page => builder =>
        {
            builder.OpenComponent(0, DataContext.ViewType);
            builder.AddAttribute(1, nameof(IWebUIComponent.DataContext), DataContext);
            builder.AddComponentReferenceCapture(2, BuildUp);
            builder.CloseComponent();
        };

        protected override void OnInitialized()
        {
            base.OnInitialized();
            pageContainer.AddTo(Anchors);
            DataContextProperty
                .Select(x => x == null ? Observable.Empty<object>() : x.WhenAnyProperty(y => y.ViewType))
                .Switch()
                .SubscribeAsync(_ => Update())
                .AddTo(Anchors);
        }

        private void BuildUp(object page)
        {
            var container = Container.CreateChildContainer();
            pageContainer.Disposable = container;
            container.RegisterInstance(DataContext.Context, new ExternallyControlledLifetimeManager());
            container.BuildUp(page.GetType(), page);
        }
    }
}
