namespace TordaLor.Blazor;

public static class BlazorUtilities
{
    /// <summary>
    /// The desktop control that hosts the Blazor content (a WPF ContentControl in the desktop
    /// program); set by the host, null until then.
    /// </summary>
    public static object Host { get; set; }
}
