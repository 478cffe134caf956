using System;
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
        
        // Rerun on every Content change, so the title follows the node's current content.
        this.WhenAnyValue(x => x.DataContext.Content)
            .Subscribe(x => { ItemName = x switch {
                    ITreeViewItemViewModelWithIcon itemWithIcon => itemWithIcon.DisplayName,
                    _ => ApplicationAccessor.ApplicationName
                }; })
            .AddTo(Anchors);
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }
}
