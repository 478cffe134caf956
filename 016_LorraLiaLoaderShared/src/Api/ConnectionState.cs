namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// State of a connection to the loader service; Disconnected is zero, so a fresh service starts
/// disconnected.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected
}
