namespace TordaLor.Blazor.Wpf;

/// <summary>
/// The desktop control that shows a web overlay's Blazor content.
/// </summary>
public interface IBlazorContentControl
{
}
