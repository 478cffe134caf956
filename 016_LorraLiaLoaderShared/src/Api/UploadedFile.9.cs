/*
 * Models an uploaded file as a mutable set of three strings (name, Url, Id) with value equality.
 * The == and != operators go through object.Equals into the typed Equals, which compares every
 * field ordinally. GetHashCode mixes the same three fields, so equal instances hash alike.
 * ToString renders the fields as an indented block.
 */
using System;
using System.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            using (var printer = new IndentedPrinter(stringBuilder))
            {
                printer.AppendLine("UploadedFile { ");
                using (printer.Indent())
                {
                    // Values are wrapped in single quotes, and a null field prints as '', the same
                    // as an empty string.
                    printer.AppendLine($"{nameof(UploadedFileName)}: '{UploadedFileName}'");
                    printer.AppendLine($"{nameof(Url)}: '{Url}'");
                    printer.AppendLine($"{nameof(Id)}: '{Id}'");
                }
                printer.AppendLine(" }");
            }

            return stringBuilder.ToString();
        }

        public static bool operator !=(
            UploadedFile left,
            UploadedFile right)
        {
            // object.Equals handles null on either side, so comparing with null never throws and
            // two null references are equal.
            return !Equals(left, right);
        }

        public static bool operator ==(
            UploadedFile left,
            UploadedFile right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies the running value by 397 and XORs in the next field's hash,
                // using 0 for null; unchecked lets the product wrap instead of throwing. Setting a
                // property after the object is used as a hash key changes this value.
                int result = UploadedFileName?.GetHashCode() ?? 0;
                result = (result * 397) ^ (Url?.GetHashCode() ?? 0);
                result = (result * 397) ^ (Id?.GetHashCode() ?? 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UploadedFile);
        }

        public bool Equals(UploadedFile other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return AreEqual(this, other);
        }

        private static bool AreEqual(
            UploadedFile left,
            UploadedFile right)
        {
            return string.Equals(left.UploadedFileName, right.UploadedFileName)
                   && string.Equals(left.Url, right.Url)
                   && string.Equals(left.Id, right.Id);
        }
    }
}
