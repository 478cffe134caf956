/*
 * Holds an uploaded file's name, URL and id, and treats two instances as equal when all three
 * strings match under ordinal case-insensitive comparison. The == and != operators and GetHashCode
 * all follow that same rule, so the type can serve as a dictionary or set key.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Only the name is returned, so two unequal instances can print identically.
        /// </summary>
        public override string ToString()
        {
            return UploadedFileName;
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The null checks come before left.Equals, so a null left operand never calls a method,
        /// and two nulls compare equal through the reference check.
        /// </summary>
        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            if (ReferenceEquals(objA: left, objB: right))
                return true;
            if (ReferenceEquals(objA: left, objB: null))
                return false;
            if (ReferenceEquals(objA: right, objB: null))
                return false;
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashing uses the same comparer as Equals, so "A.txt" and "a.TXT" hash alike; a
                // null field contributes 0.
                var hashCode = UploadedFileName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(UploadedFileName) : 0;
                // Multiplying by 397 before each XOR makes field order matter, and unchecked lets
                // the product wrap instead of throwing.
                hashCode = hashCode * 397 ^ (Url != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Url) : 0);
                hashCode = hashCode * 397 ^ (Id != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Id) : 0);
                return hashCode;
            }
        }

        public override bool Equals(object other)
        {
            // Any object that is not an UploadedFileInfo becomes null here and so compares
            // unequal.
            return Equals(other as UploadedFileInfo);
        }

        public bool Equals(UploadedFileInfo other)
        {
            if (ReferenceEquals(objA: null, objB: other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(a: UploadedFileName, b: other.UploadedFileName, comparisonType: StringComparison.OrdinalIgnoreCase)
                   && string.Equals(a: Url, b: other.Url, comparisonType: StringComparison.OrdinalIgnoreCase) 
                   && string.Equals(a: Id, b: other.Id, comparisonType: StringComparison.OrdinalIgnoreCase) ;
        }
    }
}
