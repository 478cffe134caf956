// Stand-in for the WPF control that shows Blazor content in a web view (the WPF web view host is not served here):
// a plain ContentControl, so the parts that hold one (the on-screen overlay content) build and run without a browser.
using System.Windows.Controls;

namespace TordaLor.Blazor.Wpf;

public class BlazorContentControl : ContentControl
{
}
