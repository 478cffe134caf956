using System.Collections.ObjectModel;
using TordaLor.Notifications.ViewModels;

namespace TordaLor.Notifications.Services;

public interface INotificationsService
{
    ReadOnlyObservableCollection<NotificationSession> Items { get; }

    void CloseAll();
}
