/*
 * Describes one uploaded file by name, URL and id, compares two such records by all three strings,
 * and copies them.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadInfo : IEquatable<UploadInfo>
    {
        public string UploadedFileName { get;set;}
        public string Url { get; set; }
        public string Id { get; set; }
        
        public override string ToString() => UploadedFileName;
      
        public static bool operator !=(UploadInfo left, UploadInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// object.Equals treats two nulls as equal and one null as unequal; otherwise it calls
        /// Equals(object), which then calls the typed Equals below.
        /// </summary>
        public static bool operator ==(UploadInfo left, UploadInfo right)
        {
            return Equals(left, right);
        }


        public override int GetHashCode()
        {
            // Hashes Id alone, which agrees with Equals because equal objects share an Id, so Id
            // must not change while the object is a hash key.
            return (Id != null ? Id.GetHashCode() : 0);
        }

        public override bool Equals(object obj)
        {
            return obj is UploadInfo other && Equals(other);
        }
        public bool Equals(UploadInfo obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return string.Equals(Id, obj.Id) && string.Equals(UploadedFileName, obj.UploadedFileName) && string.Equals(Url, obj.Url);
        }

        public UploadInfo Clone()
        {
            return new UploadInfo
            {
                UploadedFileName = UploadedFileName,
                Id = Id,
                Url = Url,
            };
        }
    }
}
