/*
 * Keeps notification view models in a DynamicData source list and offers a read-only observable
 * collection of them through Items. CloseAll empties the source list in one call, dropping every
 * notification held there.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Notifications.ViewModels;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Notifications.Services;

internal sealed class NotificationsService : DisposableReactiveObject, INotificationsService
{
    private static readonly IFluentLog Log = typeof(NotificationsService).PrepareLogger();

    private readonly DynamicData.ISourceList<NotificationItemViewModel> items;
    private readonly IFactory<NotificationItemViewModel, INotificationViewModel> notificationFactory;
    private readonly ReadOnlyObservableCollection<NotificationItemViewModel> notificationsItems;

    public ReadOnlyObservableCollection<NotificationItemViewModel> Items => notificationsItems;

    public void CloseAll() => items.Clear();
}
