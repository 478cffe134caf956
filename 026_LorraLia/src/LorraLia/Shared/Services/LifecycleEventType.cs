/*
 * Application lifecycle events, with None as the zero default value.
 */
namespace LorraLia.Shared.Services
{
    public enum LifecycleEventType
    {
        None = 0,
        AppStarted = 1,
        AppClosed = 2
    }
}
