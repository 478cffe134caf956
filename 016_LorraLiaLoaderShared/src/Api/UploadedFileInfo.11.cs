/*
 * Holds three strings describing an uploaded file and gives it value equality: two instances are
 * equal when all three strings match by ordinal, case-sensitive comparison, with null matching
 * null. The == and != operators go through object.Equals, which settles null and same-reference
 * cases before the typed Equals compares fields. GetHashCode mixes the same three fields, so the
 * setters must not be used while an instance is a key in a hashed collection.
 */
#pragma warning disable 1591

using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : System.IEquatable<UploadedFileInfo>
    {
        private string _uploadedFileName;
        public string UploadedFileName {
            get { return _uploadedFileName; }
            set {
                _uploadedFileName = value;
            }
        }

        private string _url;
        public string Url {
            get { return _url; }
            set {
                _url = value;
            }
        }

        private string _id;
        public string Id {
            get { return _id; }
            set {
                _id = value;
            }
        }

        public override string ToString()
        {
            return $"UploadedFileName: {_uploadedFileName}, Url: {_url}, Id: {_id}";
        }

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
                // Starts at 150 and, for each field in turn, multiplies by 314 and adds that
                // field's hash, or 0 for null; with all fields null this gives 47100, then
                // 14789400, then 4643871600, which wraps in unchecked int arithmetic to 348904304.
                int result = 150;
                unchecked
                {
                    result = ((result * 314) + (_uploadedFileName != null ? _uploadedFileName.GetHashCode() : 0));
                    result = ((result * 314) + (_url != null ? _url.GetHashCode() : 0));
                    result = ((result * 314) + (_id != null ? _id.GetHashCode() : 0));
                }
                return result;
            }
        }

        #region Equals()

        public override bool Equals(object obj)
        {
            // A null obj or one of another type becomes null here, so the typed overload returns
            // false.
            return Equals(obj as UploadedFileInfo);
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

            return string.Equals(_uploadedFileName, other._uploadedFileName) && string.Equals(_url, other._url) && string.Equals(_id, other._id);
        }

        #endregion
    }
}
