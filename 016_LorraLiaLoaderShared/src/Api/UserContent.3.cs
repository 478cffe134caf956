/*
 * Pairs a user name with content text and gives the pair value equality: two instances are equal
 * when both strings match by ordinal comparison, with null matching null. The operators go through
 * object.Equals, which settles null and same-reference cases before the typed Equals compares
 * fields.
 */
#pragma warning disable 1591

using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserContent : System.IEquatable<UserContent>
    {
        private string _userName;
        public string UserName {
            get { return _userName; }
            set {
                _userName = value;
            }
        }

        private string _content;
        public string Content {
            get { return _content; }
            set {
                _content = value;
            }
        }

        public override string ToString()
        {
            return $"UserName: {_userName}, Content: {_content}";
        }

        public static bool operator !=(UserContent left, UserContent right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserContent left, UserContent right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The name hash is scaled by 397 before the XOR, so swapping name and content
                // usually changes the result; a null field counts as 0, so with a null name the
                // hash is just the content's hash.
                return ((_userName != null ? _userName.GetHashCode() : 0) * 397) ^ (_content != null ? _content.GetHashCode() : 0);
            }
        }

        #region Equals()

        public override bool Equals(object obj)
        {
            return Equals(obj as UserContent);
        }

        public bool Equals(UserContent other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(_userName, other._userName) && string.Equals(_content, other._content);
        }

        #endregion
    }
}
