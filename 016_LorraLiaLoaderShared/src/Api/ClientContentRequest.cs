namespace LorraLia.Loader.Shared.Api
{
    using System;

    [Serializable]
    public sealed record ClientContentRequest
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        /// <summary>
        /// Free-form content text; the record applies no size or format limit.
        /// </summary>
        public string Content { get; set; }
    }
}
