using System.Threading.Tasks;
using AntDesign;

namespace LorraLia.Blazor.Shared.Services;

/// <summary>
/// Notifications and confirm dialogs through AntDesign's notification and confirm services.
/// </summary>
public sealed class AuraNotificationService : IAuraNotificationService
{
    private readonly INotificationService notificationService;
    private readonly IConfirmService confirmService;

    public AuraNotificationService(INotificationService notificationService, IConfirmService confirmService)
    {
        this.notificationService = notificationService;
        this.confirmService = confirmService;
    }

    public Task<NotificationRef> Open(NotificationConfig config)
    {
        return notificationService.Open(config);
    }

    public Task<ConfirmResult> Show(string content, string title, ConfirmButtons confirmButtons, ConfirmIcon confirmIcon, ConfirmButtonOptions options, ConfirmAutoFocusButton? autoFocusButton = ConfirmAutoFocusButton.Ok)
    {
        return confirmService.Show(content, title, confirmButtons, confirmIcon, options, autoFocusButton);
    }

    public Task<ConfirmResult> Show(string content, string title, ConfirmButtons confirmButtons = ConfirmButtons.OKCancel, ConfirmIcon confirmIcon = ConfirmIcon.Info)
    {
        return confirmService.Show(content, title, confirmButtons, confirmIcon);
    }

    public Task<ConfirmResult> ShowMessageBox(string content, string title, ConfirmButtons confirmButtons = ConfirmButtons.OKCancel, ConfirmIcon confirmIcon = ConfirmIcon.Info)
    {
        return Show(content, title, confirmButtons, confirmIcon);
    }
}
