using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Value equality covers every property. Because the setters are public, changing a property
    /// after the record is used as a dictionary or set key changes its hash and loses the entry.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record ClientLoginRequest : IEquatable<ClientLoginRequest>
    {
#pragma warning disable 8618
        /// <summary>
        /// The setters stay public so serializers can fill these properties. Any of them may still
        /// be null after construction, because the nullable warning is off.
        /// </summary>
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string ClientVersion { get; set; }
        public string UserIp { get; set; }
        public string MachineName { get; set; }
        public string EnvironmentInfo { get; set; }
        public Guid ApplicationInstanceId { get; set; }
#pragma warning restore 8618
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record ActivationResponse : IEquatable<ActivationResponse>
    {
#pragma warning disable 8618
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Record equality compares this dictionary by reference, so two responses with the same
        /// keys and values are still unequal unless they share one instance.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
#pragma warning restore 8618
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record SignInRequest : IEquatable<SignInRequest>
    {
#pragma warning disable 8618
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

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record UserMessage : IEquatable<UserMessage>
    {
#pragma warning disable 8618
        public string UserName { get; set; }
        public string Content { get; set; }
#pragma warning restore 8618
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed record EntityReference : IEquatable<EntityReference>
    {
#pragma warning disable 8618
        public string Id { get; set; }
#pragma warning restore 8618
    }
}
