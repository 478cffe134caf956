using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    [UsedImplicitly]
    public sealed record ShareCreatedResponse
    {
        /// <summary>
        /// Identifier to pass to GetShare to fetch the content back.
        /// </summary>
        public string Id { get; set; }
    }
}
