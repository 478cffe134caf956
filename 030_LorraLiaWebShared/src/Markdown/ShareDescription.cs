/*
 * Immutable records for a media item on a share description and for a block of markdown in one
 * language.
 */
namespace LorraLia.Web.Shared.Markdown;

public sealed record ShareDescriptionMedia(
    ShareDescriptionMediaKind Kind,
    ShareDescriptionMediaPurpose Purpose,
    string Url,
    string AltText,
    string PosterUrl,
    double Opacity,
    int Order,
    string Markdown);

public sealed record ShareDescriptionLanguageSection(
    string Language,
    string Markdown);
