using TordaLor.Blazor;

namespace LorraLia.Loader.Hub;

/// <summary>
/// Code-behind for the connection status form.
/// </summary>
public class ConnectionStatusForm : BlazorReactiveComponent
{
}
