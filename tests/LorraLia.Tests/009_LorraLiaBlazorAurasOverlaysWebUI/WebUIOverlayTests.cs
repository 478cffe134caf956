using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.BlazorAuras.Overlays.WebUI;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Tests.Shared;
using LorraLia.Tests.UI;
using Microsoft.CodeAnalysis;
using TordaLor.Blazor.Services;
using Unity;
using Xunit;

namespace LorraLia.Tests.BlazorAuras;

/// <summary>
/// A WebUI overlay made at the start compiles the Razor page of its saved project, which its body shows.
/// </summary>
public sealed class WebUIOverlayTests
{
    private const string Page = "@inherits LorraLia.BlazorAuras.Overlays.WebUI.WebUIComponent\n<h1>{0} @DataContext.Id</h1>\n";

    [Fact]
    public async Task PageOfTheSavedProjectIsCompiledRenderedAndRecompiledWhenItChanges()
    {
        using var container = StartContainer.Create();
        var overlay = (IWebUIAuraOverlay) container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(Saved(string.Format(Page, "Hello")));

        Wait.Until(() => overlay.ViewType != null, "the compiled page");
        Assert.Contains("<h1>Hello overlay-1</h1>", await Render(container, overlay));

        var first = overlay.ViewType;
        overlay.Properties = Saved(string.Format(Page, "Bye"));

        Wait.Until(() => overlay.ViewType != first, "the recompiled page");
        Assert.Contains("<h1>Bye overlay-1</h1>", await Render(container, overlay));
    }

    [Fact]
    public async Task PageShowsAVariableOfTheOverlaysAuraThroughItsScriptingApi()
    {
        using var container = StartContainer.Create();
        var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
        ((IHasVariables) aura.Model)["greeting"] = "Hi";
        var overlay = (IWebUIAuraOverlay) container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(Saved("@inherits LorraLia.BlazorAuras.Overlays.WebUI.WebUIComponent\n<p>@Variables[\"greeting\"]</p>\n"));
        overlay.Context = aura;

        Wait.Until(() => overlay.ViewType != null, "the compiled page");
        Assert.Contains("<p>Hi</p>", await Render(container, overlay));
    }

    [Fact]
    public void CompileErrorIsReportedToTheErrorProvider()
    {
        using var container = StartContainer.Create();
        var overlay = (IWebUIAuraOverlay) container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(Saved("<h1>@Missing</h1>\n"));

        Wait.Until(() => overlay.ErrorProvider.Errors.Count > 0, "the compile error");
        Assert.Contains("CS0103 The name 'Missing' does not exist", overlay.ErrorProvider.Errors.Items.Single().Message);
        Assert.Equal("CS0103", overlay.Diagnostics.Items.Single(x => x.Severity == DiagnosticSeverity.Error).Code);
        Assert.Null(overlay.ViewType);
    }

    private static WebUIOverlayProperties Saved(string page) => new()
    {
        Id = "overlay-1",
        ProjectProperties = new EyeProjectProperties
        {
            Files = new[] { new EyeProjectFile { Name = "Page.razor", Path = "Page.razor", Content = page } },
        },
    };

    /// <summary>
    /// The overlay window's content: the overlay's body, which shows the compiled page.
    /// </summary>
    private static Task<string> Render(IUnityContainer container, IWebUIAuraOverlay overlay)
    {
        return BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), overlay },
            { nameof(BlazorContentPresenter.ViewTypeKey), AuraOverlayWindowViewModel.BodyViewKey },
        });
    }
}
