/*
 * Models a post as a user name plus content with value equality. The operators and Equals(object)
 * funnel into the typed Equals, which ends in an ordinal comparison of both fields. GetHashCode
 * combines the same two fields, and ToString prints them in an indented block.
 */
using System;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserPost : IEquatable<UserPost>
    {
        public string UserName { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            using (var printer = new IndentedPrinter(stringBuilder))
            {
                printer.AppendLine("UserPost { ");
                using (printer.Indent())
                {
                    printer.AppendLine($"{nameof(UserName)}: '{UserName}'");
                    printer.AppendLine($"{nameof(Content)}: '{Content}'");
                }
                printer.AppendLine(" }");
            }

            return stringBuilder.ToString();
        }

        public static bool operator !=(
            UserPost left,
            UserPost right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(
            UserPost left,
            UserPost right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = UserName?.GetHashCode() ?? 0;
                // Example: with both fields null the result stays 0; with only Content null it is
                // UserName's hash times 397, wrapping on overflow.
                result = (result * 397) ^ (Content?.GetHashCode() ?? 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UserPost);
        }

        public bool Equals(UserPost other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The null and same-reference cases are settled above, so AreEqual can read both
            // arguments safely; string.Equals is case-sensitive and treats two null fields as
            // equal.
            return AreEqual(this, other);
        }

        private static bool AreEqual(
            UserPost left,
            UserPost right)
        {
            return string.Equals(left.UserName, right.UserName)
                   && string.Equals(left.Content, right.Content);
        }
    }
}
