/*
 * Carries a user name and text content as a value object whose equality, hash and string form come
 * only from those two strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class FileUploadModel : IEquatable<FileUploadModel>
    {
        public string UserName { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }

        public static bool operator !=(FileUploadModel left, FileUploadModel right)
        {
            // Static object.Equals returns true when both sides are null and false when only one
            // is; otherwise it reaches Equals(FileUploadModel) through the override below.
            return !Equals(left, right);
        }

        public static bool operator ==(FileUploadModel left, FileUploadModel right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field adds 0, and unchecked lets the multiply by 397 wrap silently
                // instead of throwing when a large string hash overflows int.
                return ((UserName != null ? UserName.GetHashCode() : 0)*397) ^ (Content != null ? Content.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileUploadModel);
        }

        public bool Equals(FileUploadModel other)
        {
            return !ReferenceEquals(other, null)
                   && string.Equals(this.UserName, other.UserName)
                   && string.Equals(this.Content, other.Content);
        }
    }
}
