/*
 * Holds a file's name, URL and id as nullable strings and gives the type value semantics over
 * those three. Equals compares each field with string equality, and the == and != operators route
 * through it after handling null. GetHashCode folds the non-null fields together so that equal
 * instances hash alike, and Clone builds a new instance with the same values.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Google.Protobuf;
using TordaLor;


namespace LorraLia.Loader.Shared.Api;

public sealed partial class UploadedFile : IEquatable<UploadedFile>
{
    public string? UploadedFileName { get; set; }
    public string? Url { get; set; }
    public string? Id { get; set; }
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("loader_UploadedFile { ");
        sb.Append("UploadedFileName = ").Append(UploadedFileName).Append(", ");
        sb.Append("Url = ").Append(Url).Append(", ");
        sb.Append("Id = ").Append(Id);
        return sb.Append(" }").ToString();
    }

    public static bool operator !=(UploadedFile? left, UploadedFile? right)
    {
        return !(left == right);
    }

    /// <summary>
    /// A null left operand equals only a null right one; otherwise Equals deals with a null right
    /// operand.
    /// </summary>
    public static bool operator ==(UploadedFile? left, UploadedFile? right)
    {
        if (left is null)
        {
            return right is null;
        }

        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Starts from 1 and XORs in the hash of each non-null field, so an instance with all three
        // fields null hashes to 1.
        var hash = 1;
        if (UploadedFileName != null)
        {
            hash ^= UploadedFileName.GetHashCode();
        }
        if (Url != null)
        {
            hash ^= Url.GetHashCode();
        }
        if (Id != null)
        {
            hash ^= Id.GetHashCode();
        }
        return hash;
    }

    public override bool Equals(object? obj)
    {
        // Any object that is not an UploadedFile becomes null here and so compares unequal.
        return Equals(obj as UploadedFile);
    }

    public bool Equals(UploadedFile? other)
    {
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (other is null)
        {
            return false;
        }
        return UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
    }

    public UploadedFile Clone()
    {
        return new UploadedFile{UploadedFileName = UploadedFileName, Url = Url, Id = Id};
    }
}
