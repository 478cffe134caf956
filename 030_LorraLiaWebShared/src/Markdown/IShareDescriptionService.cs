/*
 * Parses share descriptions into documents, with enums for media kind and purpose.
 */
namespace LorraLia.Web.Shared.Markdown;

public interface IShareDescriptionService
{
    ShareDescriptionDocument Parse(ShareDescriptionParseRequest request);
}

public enum ShareDescriptionMediaKind
{
    Image,
    Video,
    Embedded
}

public enum ShareDescriptionMediaPurpose
{
    Carousel,
    Logo,
    Background
}
