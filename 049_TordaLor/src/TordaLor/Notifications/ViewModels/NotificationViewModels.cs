using System.ComponentModel;
using TordaLor.Scaffolding;

namespace TordaLor.Notifications.ViewModels;

/// <summary>
/// A notification shown to the user.
/// </summary>
public interface INotificationViewModel : INotifyPropertyChanged
{
}

public abstract class NotificationViewModelBase : DisposableReactiveObject, INotificationViewModel
{
}

/// <summary>
/// A notification while it is displayed.
/// </summary>
public sealed class NotificationSession : DisposableReactiveObject
{
    public NotificationSession(INotificationViewModel notification)
    {
        Notification = notification;
    }

    public INotificationViewModel Notification { get; }
}
