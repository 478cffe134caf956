/*
 * Notification view model that exposes a hotkey sequence editor controller through a read-only
 * property.
 */
using TordaLor.Notifications.ViewModels;
using TordaLor.UI;

namespace TordaLor.UI;

internal sealed class RecordingNotificationViewModel : NotificationViewModelBase
{
    private readonly IHotkeySequenceEditorController controller;

    public IHotkeySequenceEditorController Controller => controller;
}
