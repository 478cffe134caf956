using System;
using TordaLor.Scaffolding;
using RestEase;

namespace LorraLia.Loader.Shared.Api
{
    [Serializable]
    public sealed class UploadInfo : IEquatable<UploadInfo>
    {
        /// <summary>
        /// Gets or sets the UploadedFileName
        /// </summary>
        public string UploadedFileName { get; set; }

        /// <summary>
        /// Gets or sets the Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Returns the string presentation
        /// </summary>
        /// <returns>String presentation</returns>
        public override string ToString()
        {
            return $"{nameof(UploadInfo)}[]";
        }

        /// <summary>
        /// Checks the objects for equivalence
        /// </summary>
        /// <param name="left">Left side</param>
        /// <param name="right">Right side</param>
        /// <returns>Returns whether the objects are equal</returns>
        public static bool operator !=(UploadInfo left, UploadInfo right)
        {
            // The static Equals checks for nulls first, so comparing two null references returns
            // false here.
            return !Equals(left, right);
        }

        /// <summary>
        /// Checks the objects for equivalence
        /// </summary>
        /// <param name="left">Left side</param>
        /// <param name="right">Right side</param>
        /// <returns>Returns whether the objects are equal</returns>
        public static bool operator ==(UploadInfo left, UploadInfo right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            // Overflow from the repeated multiplication is expected and must wrap instead of
            // throwing.
            unchecked
            {
                int hashCode = 0;

				// Each field is folded in with a multiply by 397, so the order matters: swapping
				// Id and Url values yields a different hash. A null field adds 0.
				hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
				// The properties are settable, so changing any of them after the object is placed
				// in a hash set or used as a dictionary key will leave it in the wrong bucket.
				hashCode = (hashCode * 397) ^ (UploadedFileName != null ? UploadedFileName.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Checks the objects for equivalence
        /// </summary>
        /// <param name="obj">Object to check</param>
        /// <returns>Returns whether the object is equal</returns>
        public override bool Equals(object obj)
        {
            return obj is UploadInfo other && Equals(other);
        }

        /// <summary>
        /// Checks the objects for equivalence
        /// </summary>
        /// <param name="other">Object to check</param>
        /// <returns>Returns whether the object is equal</returns>
        public bool Equals(UploadInfo other)
        {
            // A null argument is never equal, even when this instance has only null fields.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares all three values ordinally and case-sensitively, so two nulls in the same
            // field match but a null and an empty string do not.
            return string.Equals(Id, other.Id) && string.Equals(Url, other.Url) && string.Equals(UploadedFileName, other.UploadedFileName);
        }
    }
}
