/*
 * Holds a user name and post content as a mutable object with value equality over both nullable
 * strings. ==, Equals and GetHashCode all rest on those two fields, so equal posts hash alike, and
 * Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserPost : IEquatable<UserPost>
    {
        public string? UserName {get;set;}
        public string? Content {get;set;}
        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(nameof(UserPost) + " {");
            result.AppendLine("  UserName = " + UserName + ",");
            result.AppendLine("  Content = " + Content + ",");
            result.AppendLine("}");
            return result.ToString();
        }

        public static bool operator !=(UserPost? left, UserPost? right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserPost? left, UserPost? right)
        {
            return EqualityComparer<UserPost>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 1;
                // A null field adds 0, and each earlier field is multiplied once more by
                // -1521134295, so the hash weights each field by its position rather than just
                // summing them.
                hash = hash * -1521134295 + (UserName?.GetHashCode() ?? 0);
                hash = hash * -1521134295 + (Content?.GetHashCode() ?? 0);

                return hash;
            }
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as UserPost);
        }

        public bool Equals(UserPost? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            var result = true;
            result &= EqualityComparer<string>.Default.Equals(UserName, other.UserName);
            result &= EqualityComparer<string>.Default.Equals(Content, other.Content);
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies the two string references, and because strings are immutable,
        /// neither the copy nor the original can change the other's text.
        /// </summary>
        public UserPost Clone()
        {
            return (UserPost)MemberwiseClone();
        }
    }
}
