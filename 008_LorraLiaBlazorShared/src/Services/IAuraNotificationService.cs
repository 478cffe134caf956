/*
 * A notification contract over AntDesign types. Open shows a notification from its config; the
 * Show and ShowMessageBox methods return a ConfirmResult.
 */
using System.Threading.Tasks;
using AntDesign;

namespace LorraLia.Blazor.Shared.Services;

public interface IAuraNotificationService
{
    Task<NotificationRef> Open(NotificationConfig config);

    /// <summary>
    /// In this full overload, focus starts on the Ok button unless another button, or null, is
    /// passed.
    /// </summary>
    Task<ConfirmResult> Show(string content, string title, ConfirmButtons confirmButtons, ConfirmIcon confirmIcon, ConfirmButtonOptions options, ConfirmAutoFocusButton? autoFocusButton = ConfirmAutoFocusButton.Ok);

    /// <summary>
    /// The defaults here are OK and Cancel buttons with an info icon.
    /// </summary>
    Task<ConfirmResult> Show(string content, string title, ConfirmButtons confirmButtons = ConfirmButtons.OKCancel, ConfirmIcon confirmIcon = ConfirmIcon.Info);

    Task<ConfirmResult> ShowMessageBox(string content, string title, ConfirmButtons confirmButtons = ConfirmButtons.OKCancel, ConfirmIcon confirmIcon = ConfirmIcon.Info);
}
