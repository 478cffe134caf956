/*
 * Represents a shared entry fetched from the share service: a user name plus optional content
 * text, with value equality over both. The == operator checks reference identity and a null left
 * side before Equals(SharedItem) compares the contract, the user name, then the content.
 * GetHashCode folds the same two fields, and Clone copies them through a private constructor.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class SharedItem : IEquatable<SharedItem>
    {
        private string userName;

        private string content;

        private Type EqualityContract => typeof(SharedItem);

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }
        /// <summary>
        /// Nullable, so code reading a fetched item must handle missing content; a null value here
        /// equals only another null and hashes as 0.
        /// </summary>
        public string? Content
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

        /// <summary>
        /// Copies both string references, giving an instance that Equals and GetHashCode treat
        /// exactly like the source.
        /// </summary>
        private SharedItem(SharedItem other)
        {
            userName = other.userName;
            content = other.content;
        }

        public SharedItem()
        {
        }

        public static bool operator !=(SharedItem r1, SharedItem r2)
        {
            // Compares the 1-or-0 result of == against ArrayData.GetInt(1), so != changes whenever
            // == does.
            return (r1 == r2 ? 1 : 0) == ArrayData.GetInt(1);
        }

        public static bool operator ==(SharedItem r1, SharedItem r2)
        {
            if (ReferenceEquals(r1, r2))
            {
                return ArrayData.GetInt(0) != 0;
            }
            if (ReferenceEquals(r1, null))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // Starts from the contract hash, then twice multiplies by ArrayData.GetInt(42) and
            // adds the hash of userName and then of content.
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(userName)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(content);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as SharedItem);
        }

        public bool Equals(SharedItem? other)
        {
            // A null argument, a different contract or a user name mismatch returns the
            // ArrayData.GetInt(1) test without looking at content.
            if (ReferenceEquals(other, null)
                || EqualityContract != other.EqualityContract
                || !EqualityComparer<string>.Default.Equals(userName, other.userName))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return EqualityComparer<string>.Default.Equals(content, other.content);
        }

        public SharedItem Clone()
        {
            return new SharedItem(this);
        }
    }
}
