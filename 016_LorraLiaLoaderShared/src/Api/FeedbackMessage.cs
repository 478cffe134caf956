/*
 * Record carrying a user's feedback text with their username and client version, compared by
 * value.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record FeedbackMessage : IEquatable<FeedbackMessage>
    {
        public string Username { get; set; }
    
        public string ClientVersion { get; set; }
    
        public string Content { get; set; }
    }
}
