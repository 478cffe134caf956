/*
 * Blazor component backing that gets the PlusLoaderConfig provider and JsPoeBlazorUtils by
 * injection and holds a ValidationMessageStore for form errors.
 */
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using LorraLia.Loader.Prism;
using TordaLor.Blazor.Services;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.Modularity;

namespace LorraLia.Loader.Hub
{
    public partial class HubConnectionEditor : BlazorReactiveComponent
    {
        [Inject] public IConfigProvider<PlusLoaderConfig> ConfigProvider { get; init; }

        [Inject] public IJsPoeBlazorUtils JsPoeBlazorUtils { get; init; }
        
        public ValidationMessageStore ValidationMessageStore { get; private set; }
    }
}
