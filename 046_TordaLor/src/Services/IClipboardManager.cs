namespace TordaLor;

/// <summary>
/// Access to the system clipboard; components inject it.
/// </summary>
public interface IClipboardManager
{
    string GetText();

    void SetText(string text);
}
