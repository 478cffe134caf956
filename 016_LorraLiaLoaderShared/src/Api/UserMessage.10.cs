namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Compares by value: two instances are equal when both strings match ordinally, so case and
    /// culture never make different names or texts equal.
    /// </summary>
    public sealed class UserMessage : global::System.IEquatable<UserMessage>
    {
        public string UserName { get; set; } = "";

        public string Content { get; set; } = "";

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"UserMessage {{ UserName = {UserName}, Content = {Content} }}";
        }

        /// <inheritdoc/>
        public static bool operator !=(UserMessage left, UserMessage right) => !(left == right);
        /// <inheritdoc/>
        public static bool operator ==(UserMessage left, UserMessage right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // A null left side is equal only to another null, which the reference check above
            // already caught; this also keeps Equals from being called on null.
            return !ReferenceEquals(left, null) && left.Equals(right);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes the same two fields Equals compares, so equal messages land in the same
            // bucket of a dictionary or set.
            return global::System.HashCode.Combine(UserName, Content);
        }

        /// <inheritdoc/>
        public override bool Equals(object other) => this == (other as UserMessage);
        /// <inheritdoc/>
        public bool Equals(UserMessage other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return string.Equals(UserName, other.UserName, global::System.StringComparison.Ordinal)
                   && string.Equals(Content, other.Content, global::System.StringComparison.Ordinal);
        }
    }
}
