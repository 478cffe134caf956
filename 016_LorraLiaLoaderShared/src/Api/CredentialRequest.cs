/*
 * Carries a username and a password hash as a record with settable properties and value equality.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{

    public sealed record CredentialRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }

}
