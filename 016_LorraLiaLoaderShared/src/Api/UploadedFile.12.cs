/*
 * Immutable record holding an uploaded file's name, URL and id, compared by value.
 */
using JetBrains.Annotations;
namespace LorraLia.Loader.Shared.Api
{
    [PublicAPI]
    public sealed record UploadedFile(string UploadedFileName, string Url, string Id);
}
