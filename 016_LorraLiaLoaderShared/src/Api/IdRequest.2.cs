using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Request that carries a single string identifier.
    /// </summary>
    [Serializable]
    public sealed record IdRequest
    {
        public string Id { get; set; }
    }
}
