/*
 * Pairs a username with a password hash, and prints only the username.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    
    public sealed record PasswordCredentials
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }

        /// <summary>
        /// Replaces the record's default text, which would list PasswordHash.
        /// </summary>
        public override string ToString()
        {
            return $"PasswordCredentials({nameof(Username)}: {Username})";
        }
    }
    
}
