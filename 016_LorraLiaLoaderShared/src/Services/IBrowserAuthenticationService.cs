/*
 * Browser sign-in contract exposing a State, property-change events and awaitable calls that start
 * or cancel login.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace LorraLia.Loader.Shared.Services;

public interface IBrowserAuthenticationService : INotifyPropertyChanged
{
    BrowserAuthenticationState State { get; }

    Task StartBrowserLogin();

    Task CancelBrowserLogin();
}
