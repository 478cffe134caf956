/*
 * Title component for an aura tree node. ItemName tracks the display name of the node's content,
 * or the application name when the content has no icon interface, and the component redraws on
 * each change.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Services;
using TordaLor.Scaffolding;
using TordaLor.UI;
using ReactiveUI;
using Unity;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeNodeTitle : BlazorReactiveComponent<ITreeViewItemViewModel>
{
    [Inject]
    public IApplicationAccessor ApplicationAccessor { get; init; }

    public bool ShowLicenseWarning { get; private set; }
    public bool IsInitialized { get; private set; }

    public string ItemName { get; private set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        // Follows the DisplayName of the node's current content, so the title follows a rename, and draws it again.
        this.WhenAnyValue(x => x.DataContext.Content)
            .Select(x => x switch {
                    ITreeViewItemViewModelWithIcon itemWithIcon => itemWithIcon.WhenAnyValue(y => y.DisplayName),
                    _ => Observable.Return(ApplicationAccessor.ApplicationName)
                })
            .Switch()
            .Subscribe(x => { ItemName = x; Update(); })
            .AddTo(Anchors);
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }
}
