namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// The fragments are readonly statics, so only type initialization can set them; nothing here
/// assigns them, so each reads as null.
/// </summary>
public static class LicenseExtensions
{
    public static readonly string KeyFragment1;

    public static readonly string KeyFragment2;

    public static readonly string KeyFragment3;

    public static readonly string KeyFragment4;

    public static readonly string KeyFragment5;

    public static readonly string KeyFragment6;

    public static readonly string KeyFragment7;

    public static readonly string KeyFragment8;
}
