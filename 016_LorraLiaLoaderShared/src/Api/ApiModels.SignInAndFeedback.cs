/*
 * Defines two mutable data records, one for sign-in credentials and one for feedback with its
 * sender and client version; records compare by property values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.Loader.Shared.Api
{

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record SignInRequest : IEquatable<SignInRequest>
    {
#pragma warning disable 8618
        /// <summary>
        /// Warning 8618 is suppressed because these non-nullable properties stay null until
        /// something sets them.
        /// </summary>
        public string Username { get; set; }
        public string PasswordHash { get; set; }
#pragma warning restore 8618
    }
    
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record FeedbackRequest : IEquatable<FeedbackRequest>
    {
#pragma warning disable 8618
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }
#pragma warning restore 8618
    }

}
