using System.Collections.Generic;
using System.Threading.Tasks;
using LorraLia.UI.Core.Views;
using LorraLia.UI.EventViewer;
using TordaLor.Modularity;
using TordaLor.Blazor.Services;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

public class BlazorHostingTests
{
    [Fact]
    public async Task PresenterRendersTheViewRegisteredForTheModelAndKey()
    {
        var container = StartContainer.Create();
        using var model = container.Resolve<AuraEventLogViewerViewModel>();

        var html = await BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), model },
            { nameof(BlazorContentPresenter.ViewTypeKey), "SecondaryPanelTabTitle" },
        });

        Assert.Equal("<span>Events</span>", html.Trim());
        Assert.Null(container.Resolve<IBlazorViewRepository>().FindViewType(typeof(AuraEventLogViewerViewModel), "NoSuchKey"));
    }

    [Fact]
    public void ViewsForManualRegistrationAreFoundOnlyOnceRegisteredAlsoThroughTheModelsInterface()
    {
        var repository = StartContainer.Create().Resolve<IBlazorViewRepository>();

        var beforeRegistration = repository.FindViewType(typeof(ErrorProvider));
        repository.RegisterViewType(typeof(ErrorsTableComponent));

        Assert.Null(beforeRegistration);
        Assert.Equal(typeof(ErrorsTableComponent), repository.FindViewType(typeof(ErrorProvider)));
    }
}
