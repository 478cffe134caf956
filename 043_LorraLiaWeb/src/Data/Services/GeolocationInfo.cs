namespace LorraLia.Web.Data.Services;

/// <summary>
/// Where an IP address is located and who connects it.
/// </summary>
public sealed record GeolocationInfo
{
    public string CountryCode { get; set; }

    public GeolocationConnectionInfo Connection { get; set; }
}
