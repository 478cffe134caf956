using TordaLor.Blazor;

namespace LorraLia.Loader.Hub;

/// <summary>
/// Code-behind for the connection status form.
/// </summary>
public partial class ConnectionStatusForm : BlazorReactiveComponent
{
}
