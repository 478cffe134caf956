/*
 * Holds an uploaded file's name, URL and id as a mutable object with value equality. Equals
 * compares the three strings ordinally, and == and != route through the default comparer into that
 * Equals. GetHashCode mixes the same three fields, so equal objects hash alike.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName {get;set;}
        public string Url {get;set;}
        public string Id {get;set;}
        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(nameof(UploadedFile) + " {");
            // String concatenation renders a null property as empty text, so ToString does not
            // throw on unset fields.
            result.AppendLine("  UploadedFileName = " + UploadedFileName + ",");
            result.AppendLine("  Url = " + Url + ",");
            result.AppendLine("  Id = " + Id + ",");
            result.AppendLine("}");
            return result.ToString();
        }

        public static bool operator !=(UploadedFile? left, UploadedFile? right)
        {
            return !(left == right);
        }

        public static bool operator ==(UploadedFile? left, UploadedFile? right)
        {
            // The default comparer returns true when both sides are null and false when only one
            // side is null, before it ever calls Equals.
            return EqualityComparer<UploadedFile>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap: with every field null, the first step gives
            // -1521134295, and the next multiplication overflows silently instead of throwing.
            unchecked
            {
                var hash = 1;
                hash = hash * -1521134295 + (UploadedFileName?.GetHashCode() ?? 0);
                hash = hash * -1521134295 + (Url?.GetHashCode() ?? 0);
                hash = hash * -1521134295 + (Id?.GetHashCode() ?? 0);

                return hash;
            }
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as UploadedFile);
        }

        public bool Equals(UploadedFile? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            var result = true;
            // &= evaluates every comparison with no early exit, but the result matches a chain of
            // && checks.
            result &= EqualityComparer<string>.Default.Equals(UploadedFileName, other.UploadedFileName);
            result &= EqualityComparer<string>.Default.Equals(Url, other.Url);
            result &= EqualityComparer<string>.Default.Equals(Id, other.Id);
            return result;
        }

        public UploadedFile Clone()
        {
            return (UploadedFile)MemberwiseClone();
        }
    }
}
