using System.Threading.Tasks;
using TordaLor.Dialogs.ViewModels;

namespace TordaLor.Dialogs.Services
{
    public interface IBlazorMessageBoxService
    {
        /// <summary>
        /// Awaitable dialog calls that show a message, ask for confirmation or prompt for input
        /// text.
        /// </summary>
        Task ShowMessage(string title, string content);
            
        Task<bool> ShowConfirmation(string title, string content);

        Task<string> ShowInputBox(string title, string content, string contentHint);

        /// <summary>
        /// Overload that also takes a read-only flag and the buttons to show, and returns the
        /// pressed button with the entered text.
        /// </summary>
        Task<(MessageBoxElement ButtonPressed, string Result)> ShowInputBox(string title, string content, string contentHint, bool isReadOnly, params MessageBoxElement[] buttons);
    }
}
