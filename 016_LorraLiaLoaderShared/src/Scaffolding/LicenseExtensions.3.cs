namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Readonly statics can only be assigned by a static initializer or static constructor, so callers
/// can read these keys but never reassign them.
/// </summary>
public static class LicenseExtensions
{
    public static readonly string ConfigKey1;
    public static readonly string ConfigKey2;
    public static readonly string ConfigKey3;
    public static readonly string ConfigKey4;
    public static readonly string ConfigKey5;
    public static readonly string ConfigKey6;
    public static readonly string ConfigKey7;
    public static readonly string ConfigKey8;
}
