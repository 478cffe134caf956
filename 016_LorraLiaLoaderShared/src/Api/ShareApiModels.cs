/*
 * Two mutable data classes hold results of share calls: one carries the id of a created share, the
 * other a user name and content string. Each implements value equality by hand. Equals checks the
 * type contract and then every field with the default string comparer, GetHashCode combines the
 * same values with the multiplier -1521134295, and the == operator calls Equals after the
 * reference and null checks.
 */
using System;
using RestEase;
using System.Net.Http;
using System.Collections.Generic;

#pragma warning disable
namespace LorraLia.Loader.Shared.Api
{

    public sealed class ShareCreatedResult : System.IEquatable<ShareCreatedResult>
    {
        private string _Id;

        private System.Type EqualityContract => typeof(ShareCreatedResult);
        public string Id
        {
            get => _Id;
            set => _Id = value;
        }

        /// <summary>
        /// Two nulls are equal by reference, and a null left side with a non-null right side gives
        /// false without calling Equals.
        /// </summary>
        public static bool operator ==(ShareCreatedResult left, ShareCreatedResult right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(ShareCreatedResult left, ShareCreatedResult right) => !(left == right);
        /// <summary>
        /// The hash reads only the type and _Id, the same values Equals compares, so equal objects
        /// hash alike. Changing Id after the object is stored in a hashed collection changes its
        /// hash.
        /// </summary>
        public override int GetHashCode() => EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Id);
        public override bool Equals(object obj) => Equals(obj as ShareCreatedResult);
        /// <summary>
        /// The class is sealed, so the contract check passes for any non-null other. Two null Ids
        /// compare equal.
        /// </summary>
        public bool Equals(ShareCreatedResult other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Id, other._Id));
        public ShareCreatedResult Clone() => new ShareCreatedResult(this);

        private ShareCreatedResult(ShareCreatedResult original)
        {
            _Id = original._Id;
        }

        public ShareCreatedResult()
        {
        }
    }

    public sealed class SharedContent : System.IEquatable<SharedContent>
    {
        private string _Username;
        private string _Content;

        private System.Type EqualityContract => typeof(SharedContent);
        public string UserName
        {
            get => _Username;
            set => _Username = value;
        }

        public string Content
        {
            get => _Content;
            set => _Content = value;
        }

        public static bool operator ==(SharedContent left, SharedContent right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(SharedContent left, SharedContent right) => !(left == right);
        /// <summary>
        /// The values are chained: (type hash × multiplier + user-name hash) × multiplier + content
        /// hash. Overflow wraps in the default unchecked context.
        /// </summary>
        public override int GetHashCode() => (EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Content);
        public override bool Equals(object obj) => Equals(obj as SharedContent);
        public bool Equals(SharedContent other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Username, other._Username) && EqualityComparer<string>.Default.Equals(_Content, other._Content));
        public SharedContent Clone() => new SharedContent(this);

        /// <summary>
        /// Clone is the only caller. Strings are immutable, so copying the field references gives
        /// an independent instance.
        /// </summary>
        private SharedContent(SharedContent original)
        {
            _Username = original._Username;
            _Content = original._Content;
        }

        public SharedContent()
        {
        }
    }
}
#pragma warning restore
