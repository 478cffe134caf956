/*
 * Holds a user name and message content with value equality: the operators, both Equals overloads
 * and GetHashCode all compare or combine these two strings, so equal messages hash alike.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class ChatMessage : global::System.IEquatable<ChatMessage>
    {
        public string UserName
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ \"userName\": \"{UserName}\", \"content\": \"{Content}\" }}";
        }

        public static bool operator !=(ChatMessage left, ChatMessage right)
        {
            return !(left == right);
        }

        public static bool operator ==(ChatMessage left, ChatMessage right)
        {
            // Two nulls are equal through ReferenceEquals; with only left null, left?.Equals
            // yields null, which is not true, so the result is false.
            return object.ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        public override int GetHashCode()
        {
            // Null and empty fields are skipped, leaving the hash at 1; equal UserName and Content
            // cancel under XOR, also giving 1.
            int hash = 1;
            if (!string.IsNullOrEmpty(UserName)) hash ^= UserName.GetHashCode();
            if (!string.IsNullOrEmpty(Content)) hash ^= Content.GetHashCode();
            return hash;
        }

        public override bool Equals(object? other)
        {
            return object.ReferenceEquals(this, other) || other is ChatMessage message && Equals(message);
        }

        public bool Equals(ChatMessage? other)
        {
            return object.ReferenceEquals(this, other) ||
                   other is object &&
                   other.UserName == UserName &&
                   other.Content == Content;
        }
    }
}
