using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using LorraLia.Controls.Overlay.ViewModels;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    /// <summary>
    /// Body of a WebUI overlay, shown in its overlay window: the page its project compiles to (ViewType), with the
    /// overlay as the page's DataContext; drawn again when a build changes ViewType.
    /// </summary>
    [BlazorView(DataContextType = typeof(IWebUIAuraOverlay), ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
    public partial class WebUIAuraOverlayBodyComponent : BlazorReactiveComponent<IWebUIAuraOverlay>
    {
        public IDictionary<string, object> PageParameters => new Dictionary<string, object> { { nameof(IWebUIComponent.DataContext), DataContext } };

        protected override void OnInitialized()
        {
            base.OnInitialized();
            DataContextProperty
                .Select(x => x == null ? Observable.Empty<object>() : x.WhenAnyProperty(y => y.ViewType))
                .Switch()
                .SubscribeAsync(_ => Update())
                .AddTo(Anchors);
        }
    }
}
