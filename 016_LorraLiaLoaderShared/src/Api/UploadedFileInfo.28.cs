/*
 * Holds the stored name, URL and id of an uploaded file, with equality and hashing based on the
 * URL alone, compared ordinally and ignoring case. Both operators go through the static
 * object.Equals, which reaches Equals(object) and then the typed Equals, so all equality paths
 * agree. Clone copies the three string references into a new instance.
 */
using System;
using System.Diagnostics;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{" + nameof(ToString) + "()}")]
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        public override string ToString() => $"Id='{Id}',Url='{Url}'";

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !(left == right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same ignore-case comparer as Equals, so equal instances get equal
                // hashes; a null Url hashes to 0.
                var hashCode = (Url != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Url) : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            unchecked
            {
                return obj is UploadedFileInfo other && Equals(other);
            }
        }

        public bool Equals(UploadedFileInfo other)
        {
            unchecked
            {
                // Id and UploadedFileName are ignored, so "A/x" and "a/X" with different ids
                // compare equal; two null Urls are also equal.
                return !(other is null) && string.Equals(Url, other.Url, StringComparison.OrdinalIgnoreCase);
            }
        }

        public UploadedFileInfo Clone()
        {
            return new UploadedFileInfo
            {
                UploadedFileName = UploadedFileName,
                Url = Url,
                Id = Id
            };
        }

    }
}
