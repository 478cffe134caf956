/*
 * Two enums, one for the stages a browser sign-in reports and one for the kinds of error it
 * reports.
 */
namespace LorraLia.Loader.Shared.Services;

public enum BrowserAuthenticationStatus
{
    /// <summary>
    /// As the first member, Idle is the value 0, which is the enum's default.
    /// </summary>
    Idle,
    Starting,
    AwaitingAuthorization,
    Completing,
    Authenticated,
    NeedsSignIn,
    Failed
}

public enum BrowserAuthenticationError
{
    Unsupported,
    NetworkUnavailable,
    AccessDenied,
    Expired,
    SecureStorageUnavailable,
    ReauthenticationRequired,
    InvalidResponse,
    Unknown
}
