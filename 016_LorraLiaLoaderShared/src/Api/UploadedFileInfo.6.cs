/*
 * Holds the name, URL and id of an uploaded file. Equality, hashing and ToString all read the same
 * three strings, and Clone copies them into a new instance.
 */
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : global::System.IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
        public override string ToString()
        {
            var obj = this;
            // The double-dollar raw literal treats single braces as literal text, so only the
            // doubled braces insert values, giving a multi-line block of name = value pairs.
            return $$"""
            {{nameof(UploadedFileInfo)}} {
            	{{nameof(UploadedFileName)}} = {{obj.UploadedFileName}},
            	{{nameof(Url)}} = {{obj.Url}},
            	{{nameof(Id)}} = {{obj.Id}},
            }
            """;
        }
        public static bool operator !=(UploadedFileInfo? left, UploadedFileInfo? right)
            => !(left == right);
        /// <summary>
        /// The default comparer returns true when both sides are null and false when only one is.
        /// Otherwise it calls Equals(UploadedFileInfo).
        /// </summary>
        public static bool operator ==(UploadedFileInfo? left, UploadedFileInfo? right)
            => EqualityComparer<UploadedFileInfo>.Default.Equals(left, right);
        public override int GetHashCode()
        {
            // Instances that are equal under Equals build identical text, so their hashes agree.
            // Changing a property while the instance sits in a hash set or dictionary changes its
            // hash.
            return $"{nameof(UploadedFileInfo)}|{UploadedFileName}|{Url}|{Id}".GetHashCode();
        }
        public override bool Equals(object? obj)
            => Equals(obj as UploadedFileInfo);
        public bool Equals(UploadedFileInfo? obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Strings compare ordinally, so file names that differ only in case are unequal.
            return
                EqualityComparer<string>.Default.Equals(UploadedFileName, obj.UploadedFileName)
                && EqualityComparer<string>.Default.Equals(Url, obj.Url)
                && EqualityComparer<string>.Default.Equals(Id, obj.Id)
                && true;
        }
        public UploadedFileInfo Clone()
            => new UploadedFileInfo
            {
                UploadedFileName = UploadedFileName,
                Url = Url,
                Id = Id,
            };
    }
}
