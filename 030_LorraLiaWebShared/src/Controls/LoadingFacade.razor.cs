/*
 * Blazor component that receives child markup and a loaded flag from its parent as parameters.
 */
namespace LorraLia.Web.Shared.Controls
{
    public class LoadingFacade : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.RenderFragment ChildContent { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public bool IsLoaded { get; set; }
    }
}
