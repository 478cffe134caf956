/*
 * Carries an uploaded file's name, URL and id as plain settable strings, with no checks.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadResult
    {
        public string UploadedFileName {get;set;}

        public string Url {get;set;}

        public string Id {get;set;}
    }
}
