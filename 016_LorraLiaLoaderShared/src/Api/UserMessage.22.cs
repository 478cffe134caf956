/*
 * Holds a user name and message text as a value object whose equality and hash depend on both
 * strings and the fixed type. Clone copies them through the private constructor.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        private Type EqualityContract
        {
            get { return typeof(UserMessage); }
        }

        public string UserName { get; set; }
        public string Content { get; set; }

        public static bool operator !=(UserMessage left, UserMessage right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserMessage left, UserMessage right)
        {
            if ((object)left == right)
            {
                return true;
            }
            // Reaching this line means the operands are distinct references, so a null left
            // operand returns false without calling Equals.
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Content);
        }

        public override bool Equals(object p)
        {
            // The as cast turns null, or any argument that is not a UserMessage, into null, which
            // the typed Equals reports as unequal.
            return Equals(p as UserMessage);
        }

        public bool Equals(UserMessage p)
        {
            if ((object)this != p)
            {
                if ((object)p != null && EqualityContract == p.EqualityContract && EqualityComparer<string>.Default.Equals(UserName, p.UserName))
                {
                    return EqualityComparer<string>.Default.Equals(Content, p.Content);
                }
                return false;
            }
            return true;
        }

        public UserMessage Clone()
        {
            return new UserMessage(this);
        }

        /// <summary>
        /// Copies both string references. Strings are immutable, so the clone and its source stay
        /// independent.
        /// </summary>
        private UserMessage(UserMessage obj0)
        {
            UserName = obj0.UserName;
            Content = obj0.Content;
        }

        public UserMessage()
        {
        }
    }
}
