/*
 * Holds the body of a new-share call (username, client version and content text) and gives it
 * value equality. Equals(ShareCreateRequest) checks the type contract, username and client version
 * before the content. The == and != operators wrap it with reference and null checks, and
 * GetHashCode folds the same three strings. Clone passes this instance to a copying constructor.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class ShareCreateRequest : IEquatable<ShareCreateRequest>
    {
        private string username;

        private string clientVersion;

        /// <summary>
        /// Compared and hashed last, so two requests from the same user and client version differ
        /// only when this text differs.
        /// </summary>
        private string content;

        private Type EqualityContract => typeof(ShareCreateRequest);

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }
        public string ClientVersion
        {
            get
            {
                return clientVersion;
            }
            set
            {
                clientVersion = value;
            }
        }
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        public ShareCreateRequest()
        {
        }

        public static bool operator !=(ShareCreateRequest r1, ShareCreateRequest r2)
        {
            // Compares the 1-or-0 result of == with ResourceArrays.GetInt(1), so null handling and
            // field order come entirely from == and Equals.
            return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
        }

        public static bool operator ==(ShareCreateRequest r1, ShareCreateRequest r2)
        {
            // Identical references, including two nulls, are settled before any field is read, and
            // a null left operand never reaches Equals.
            if (ReferenceEquals(r1, r2))
            {
                return ResourceArrays.GetInt(0) != 0;
            }
            if (ReferenceEquals(r1, null))
            {
                return ResourceArrays.GetInt(1) != 0;
            }
            return r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // After the contract hash, three multiply-and-add steps by ResourceArrays.GetInt(42)
            // take in username, clientVersion and content in turn; a null string contributes 0.
            return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(clientVersion)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(content);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as ShareCreateRequest);
        }

        public bool Equals(ShareCreateRequest? other)
        {
            // A null argument, a different contract, or a username or client version mismatch
            // returns the ResourceArrays.GetInt(1) test before content is read.
            if (ReferenceEquals(other, null)
                || EqualityContract != other.EqualityContract
                || !EqualityComparer<string>.Default.Equals(username, other.username)
                || !EqualityComparer<string>.Default.Equals(clientVersion, other.clientVersion))
            {
                return ResourceArrays.GetInt(1) != 0;
            }
            return EqualityComparer<string>.Default.Equals(content, other.content);
        }

        public ShareCreateRequest Clone()
        {
            return new ShareCreateRequest(this);
        }
    }
}
