namespace LorraLia.Loader.Shared.Scaffolding;
public static class LicenseExtensions
{
    /// <summary>
    /// Loader and server must agree on these keys. Being static readonly, they can only be set
    /// during this class's static initialization.
    /// </summary>
    public static readonly string LicenseFieldKey1;
    public static readonly string LicenseFieldKey2;
    public static readonly string LicenseFieldKey3;
    public static readonly string LicenseFieldKey4;
    public static readonly string LicenseFieldKey5;
    public static readonly string LicenseFieldKey6;
    public static readonly string LicenseFieldKey7;
    public static readonly string LicenseFieldKey8;
}
