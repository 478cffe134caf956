using System.Reflection;
using LorraLia.BlazorAuras.Overlays.WebUI;
using LorraLia.DefaultAuras.Overlays.Graph;
using LorraLia.DefaultAuras.Overlays.Image;
using LorraLia.DefaultAuras.Overlays.Replica;
using LorraLia.DefaultAuras.Overlays.Text;
using LorraLia.DefaultAuras.Overlays.BehaviorTree;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Tests.UI;
using TordaLor.Services;
using Unity;
using Xunit;
using Rectangle = SixLabors.ImageSharp.Rectangle;

namespace LorraLia.Tests.Controls;

public sealed class OverlaysAtStartTests
{
    public static TheoryData<AuraOverlayPropertiesBase> SavedOverlays => new()
    {
        new OverlayTextCoreProperties { Text = "Flask ready" },
        new OverlayImageCoreProperties(),
        new OverlayReplicaCoreProperties(),
        new BehaviorTreeAuraOverlayProperties { EvaluatorProperties = new AuraEvaluatorProperties() },
        new OverlayDependenciesViewerProperties { EvaluatorProperties = new AuraEvaluatorProperties() },
        new WebUIOverlayProperties { EnableBrowserHotkeys = true },
    };

    /// <summary>
    /// Each overlay kind registered at the start is created from its saved properties, at its saved position, and
    /// saves them back.
    /// </summary>
    [Theory]
    [MemberData(nameof(SavedOverlays))]
    public void EachOverlayKindIsCreatedFromItsSavedProperties(AuraOverlayPropertiesBase saved)
    {
        using var container = StartContainer.Create();
        container.RegisterInstance(DispatchProxy.Create<IApplicationAccessor, HostProxy>());
        container.RegisterInstance(DispatchProxy.Create<LorraLia.Shared.IEyeSharedServices, HostProxy>());
        saved.Id = "overlay-1";
        saved.IsLocked = true;
        saved.OverlayPosition = new ComplexPositionProperties { Bounds = new Rectangle(10, 20, 300, 200) };

        var overlay = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(saved);

        Assert.Equal("overlay-1", overlay.Id);
        Assert.Equal((10, 20, 300, 200), (overlay.OverlayPosition.Bounds.X, overlay.OverlayPosition.Bounds.Y, overlay.OverlayPosition.Bounds.Width, overlay.OverlayPosition.Bounds.Height));
        var resaved = Assert.IsAssignableFrom<AuraOverlayPropertiesBase>(overlay.Properties);
        Assert.Equal(saved.GetType(), resaved.GetType());
        Assert.True(resaved.IsLocked);
        Assert.Equal(new Rectangle(10, 20, 300, 200), resaved.OverlayPosition.Bounds);
    }

    /// <summary>
    /// The host program's application accessor (049 ApplicationLifetime is WPF-bound) and the shared aura services;
    /// the overlays only hold them.
    /// </summary>
    public class HostProxy : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) => throw new NotSupportedException(targetMethod.Name);
    }
}
