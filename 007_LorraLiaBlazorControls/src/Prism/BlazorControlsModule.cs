using LorraLia.Blazor.Shared.Services;
using LorraLia.Blazor.Controls.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.Blazor.Controls.Prism;

/// <summary>
/// Registers the services this part implements: the file and folder dialogs shown in Blazor, the login widget's popup displayer.
/// </summary>
public sealed class BlazorControlsModule : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container
            .RegisterType<IBlazorOpenFileDialog, BlazorOpenFileDialog>()
            .RegisterType<IBlazorSaveFileDialog, BlazorSaveFileDialog>()
            .RegisterType<IBlazorFolderBrowserDialog, BlazorFolderBrowserDialog>()
            .RegisterSingleton<ILoginPopupDisplayer, DefaultLoginPopupDisplayer>();
    }
}
