/*
 * Carries a download request as three string properties and gives it value equality. Two instances
 * are equal when Username, ClientVersion and Content all match ordinally, and ToString renders the
 * instance through the ToJson extension.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class DownloadRequest : IEquatable<DownloadRequest>
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }
        

        public override string ToString()
        {
            return this.ToJson();
        }

        #region Equality

        public static bool operator !=(DownloadRequest left, DownloadRequest right)
        {
            return !(left == right);
        }

        /// <summary>
        /// EqualityComparer.Default settles null operands before it calls Equals(DownloadRequest).
        /// Two nulls are equal and one null is unequal, so == never dereferences a null operand.
        /// </summary>
        public static bool operator ==(DownloadRequest left, DownloadRequest right)
        {
            return EqualityComparer<DownloadRequest>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Username, ClientVersion, Content);
        }

        public override bool Equals(object obj)
        {
            return obj is DownloadRequest other && Equals(other);
        }

        public bool Equals(DownloadRequest other)
        {
            return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content);
        }

        #endregion
    }
}
