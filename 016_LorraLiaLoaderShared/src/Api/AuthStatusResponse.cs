/*
 * Serializable record holding a user name and a content string.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    [Serializable]
    public sealed record AuthStatusResponse
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }
}
