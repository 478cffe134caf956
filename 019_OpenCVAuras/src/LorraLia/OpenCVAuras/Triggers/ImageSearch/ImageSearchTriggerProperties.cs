/*
 * Current image-search settings type, inheriting all V2 properties; Version stays 2.
 */
namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public record ImageSearchTriggerProperties : ImageSearchTriggerPropertiesV2
{
    public override string ToString() => $"[{GetType().Name}] Image Size: {ImageSize}, #Bytes: {ImageData?.Length}";
}
