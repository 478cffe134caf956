/*
 * Plain data records for the loader's API: a login request with client and machine details, a
 * username and password-hash pair, a report, an item id, and a user message. Being records, two
 * instances compare equal when all their property values match, and every property stays settable
 * after construction.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoaderRequest
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public string ClientVersion { get; set; }

        public string UserIp { get; set; }

        public string MachineName { get; set; }

        public string EnvironmentInfo { get; set; }

        public Guid ApplicationInstanceId { get; set; }
    }

    public sealed record LoaderCredentials
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }
    }

    public sealed record LoaderReport
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
    }

    public sealed record LoaderItemId
    {
        public string Id { get; set; }
    }

    public sealed record LoaderMessage
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }
}
