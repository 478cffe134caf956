/*
 * Immutable sealed record holding an uploaded file's name, URL and identifier, with value-based
 * equality.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadedFile(string UploadedFileName, string Url, string Id);
}
