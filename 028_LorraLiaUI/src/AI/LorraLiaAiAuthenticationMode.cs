namespace LorraLia.UI.AI;

/// <summary>
/// Defines how LorraLia AI should authenticate against the configured provider.
/// </summary>
public enum LorraLiaAiAuthenticationMode
{
    /// <summary>
    /// Authenticate with an API key.
    /// </summary>
    ApiKey,

    /// <summary>
    /// Authenticate through a local browser login flow.
    /// </summary>
    BrowserLogin
}
