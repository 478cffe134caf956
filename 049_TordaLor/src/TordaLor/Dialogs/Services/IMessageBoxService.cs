using System.Threading.Tasks;
using TordaLor.Dialogs.ViewModels;

namespace TordaLor.Dialogs.Services;

/// <summary>
/// Shows one message box at a time and returns what the user chose.
/// </summary>
public interface IMessageBoxService
{
    IMessageBoxHost MessageBox { get; }

    Task<MessageBoxElement> ShowDialog(string title, IMessageBoxViewModel content, params MessageBoxElement[] buttons);

    Task<T> ShowDialog<T>(string title, IMessageBoxViewModel<T> content);

    /// <summary>
    /// True when the user answers Yes.
    /// </summary>
    Task<bool> InputDialog(string title, string content);

    Task<string> InputDialog(string title, string content, string contentHint);

    Task<(MessageBoxElement pressedButton, string value)> ShowMessageBox(string title, string content, string contentHint, bool isReadOnly, params MessageBoxElement[] buttons);
}
