/*
 * Seven static read-only metadata key strings; readonly lets only an initializer or this class's
 * static constructor assign them.
 */
namespace LorraLia.Loader.Shared.Scaffolding;

public static class LicenseExtensions
{
    public static readonly string MetadataKey1;
    public static readonly string MetadataKey2;
    public static readonly string MetadataKey3;
    public static readonly string MetadataKey4;
    public static readonly string MetadataKey5;
    public static readonly string MetadataKey6;
    public static readonly string MetadataKey7;
}
