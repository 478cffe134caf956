namespace LorraLia.Blazor.Shared.Sublicenses;

/// <summary>
/// Service texts shown by the sublicence timeline.
/// </summary>
public static class SublicenseMessages
{
    public const string LoaderDisconnected = "Not connected to the licence service";
}
