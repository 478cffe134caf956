using Microsoft.AspNetCore.Components;

namespace LorraLia.Loader
{
    /// <summary>
    /// Code-behind for the loader view; markup supplies the content.
    /// </summary>
    public partial class LoaderView : ComponentBase
    {
    }
}
