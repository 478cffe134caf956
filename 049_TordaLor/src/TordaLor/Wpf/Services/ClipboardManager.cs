using System.Windows;

namespace TordaLor.Wpf.Services;

/// <summary>
/// The system clipboard through WPF's Clipboard (text only); called on the UI thread.
/// </summary>
internal sealed class ClipboardManager : IClipboardManager
{
    public string GetText()
    {
        return Clipboard.GetText();
    }

    public void SetText(string text)
    {
        Clipboard.SetText(text ?? string.Empty);
    }
}
