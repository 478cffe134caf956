/*
 * Pairs a user name with a content string, with value equality over both, a text form showing
 * both, and a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserContent : IEquatable<UserContent>
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }

        public override string ToString()
        {
            // Unlike the request types, this text form includes Content in full.
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }

        public static bool operator !=(UserContent left, UserContent right)
        {
            // Both operators go through object.Equals, so a null on one side yields unequal
            // without reaching the typed Equals.
            return !Equals(left, right);
        }

        public static bool operator ==(UserContent left, UserContent right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // The constant hash keeps equal objects hashing alike even after UserName or Content
            // changes.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is UserContent other && Equals(other);
        }

        public bool Equals(UserContent other)
        {
            // Both fields take part in equality; a null other is never equal.
            return !(other is null)
                   && UserName == other.UserName
                   && Content == other.Content;
        }

        public UserContent Clone()
        {
            // Both fields are immutable strings, so the copy and the original change
            // independently.
            return (UserContent)MemberwiseClone();
        }
    }
}
