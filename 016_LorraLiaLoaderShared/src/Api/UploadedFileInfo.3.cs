/*
 * A mutable holder of three strings whose equality and hash follow their values, not the
 * reference. Both operators and Equals(object) route into the typed Equals, so two instances with
 * the same name, URL and id compare equal and hash alike.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get;  set; }
        
        public string Url { get;  set; }
        
        public string Id { get;  set; }
    
        public override string ToString()
        {
            return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            // Object.Equals gives true for two nulls and false for one null, and only then calls
            // the override, so the operators never throw on null.
            return !Equals(left, right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null property adds 0, and each field is folded in as hash * 397 XOR the next,
                // with unchecked letting overflow wrap.
                var hashCode = (UploadedFileName != null ? UploadedFileName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is UploadedFileInfo nt && Equals(nt);
        }

        public bool Equals(UploadedFileInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == compares content ordinally and treats two nulls as equal.
            return UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
        }
    }
}
