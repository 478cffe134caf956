/*
 * Describes an uploaded file by name, URL and id as a value object; equality, both operators and
 * the hash all use those three strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class FileUploadResultModel : IEquatable<FileUploadResultModel>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
        }

        public static bool operator !=(FileUploadResultModel left, FileUploadResultModel right)
        {
            // Both-null compares equal and one-null unequal before the instance Equals runs, so
            // neither operator dereferences a null side.
            return !Equals(left, right);
        }

        public static bool operator ==(FileUploadResultModel left, FileUploadResultModel right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is folded in as hash*397 XOR its own hash, with null counting as 0,
                // so the same values in different fields usually hash differently.
                var hashCode = (UploadedFileName != null ? UploadedFileName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Url != null ? Url.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Id != null ? Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileUploadResultModel);
        }

        public bool Equals(FileUploadResultModel other)
        {
            // string.Equals compares ordinally and treats two nulls as equal, so fields left unset
            // on both sides still match.
            return !ReferenceEquals(other, null)
                   && string.Equals(this.UploadedFileName, other.UploadedFileName)
                   && string.Equals(this.Url, other.Url)
                   && string.Equals(this.Id, other.Id);
        }
    }
}
