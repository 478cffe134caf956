using System;
using System.Collections.Generic;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Being sealed lets Equals(object) accept any UserMessage without checking for a derived type.
/// </summary>
public sealed class UserMessage : System.IEquatable<UserMessage>
{
    public string UserName { get; set; }
    
    public string Content { get; set; }
    
    public override string ToString()
    {
        // A null property appends nothing, so null and "" print the same. For example, UserName
        // "ann" with Content null gives "UserMessage { UserName = ann, Content =  }".
        var sb = new StringBuilder($"{nameof(UserMessage)} {{ ");
        sb.Append("UserName = ");
        sb.Append(this.UserName);
        sb.Append(", ");
        sb.Append("Content = ");
        sb.Append(this.Content);
        sb.Append(" }");
        return sb.ToString();
    }
    
    public static bool operator !=(UserMessage left, UserMessage right) => !(left == right);
    
    /// <summary>
    /// EqualityComparer handles nulls before calling Equals, so null == null is true, and it avoids
    /// the recursion that == inside this operator would cause.
    /// </summary>
    public static bool operator ==(UserMessage left, UserMessage right) => EqualityComparer<UserMessage>.Default.Equals(left, right);
    
    /// <summary>Returns the hash code for this instance.</summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    public override int GetHashCode()
    {
        // HashCode is randomly seeded per process, so these values differ between runs and must
        // never be stored or sent to the service.
        var hc = default(HashCode);
        // Every field compared in Equals must be added here, or equal messages would hash apart.
        // Changing a property while the instance sits in a hash set or dictionary key strands it.
        hc.Add(this.UserName);
        hc.Add(this.Content);
        return hc.ToHashCode();
    }
    
    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare to the current object. </param>
    /// <returns>
    /// true if the specified <see cref="object"/> is equal to the current object; otherwise, false.
    /// </returns>
    public override bool Equals(object obj) => obj is UserMessage other && this.Equals(other);
    
    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="other">The object to compare with the current object. </param>
    /// <returns>
    /// true if the specified object  is equal to the current object; otherwise, false.
    /// </returns>
    public bool Equals(UserMessage other)
    {
        // The same instance short-circuits here before any field is read.
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        
        if (other is null)
        {
            return false;
        }
        
        // String comparison is ordinal and case-sensitive. Two null fields count as equal, but
        // null and "" do not.
        return EqualityComparer<string>.Default.Equals(this.UserName, other.UserName) && EqualityComparer<string>.Default.Equals(this.Content, other.Content);
    }
    
    /// <summary>
    /// Creates a new <see cref="UserMessage" /> that is a copy of the current instance.
    /// </summary>
    /// <returns>A new <see cref="UserMessage" /> that is a copy of this instance.</returns>
    public UserMessage Clone()
    {
        // Strings are immutable, so sharing the same references gives a full independent copy.
        return new UserMessage { UserName = this.UserName, Content = this.Content };
    }
}
public sealed class UploadedFileInfo : System.IEquatable<UploadedFileInfo>
{
    public string UploadedFileName { get; set; }
    
    public string Url { get; set; }
    
    public string Id { get; set; }
    
    public override string ToString()
    {
        var sb = new StringBuilder($"{nameof(UploadedFileInfo)} {{ ");
        sb.Append("UploadedFileName = ");
        sb.Append(this.UploadedFileName);
        sb.Append(", ");
        sb.Append("Url = ");
        sb.Append(this.Url);
        sb.Append(", ");
        sb.Append("Id = ");
        sb.Append(this.Id);
        sb.Append(" }");
        return sb.ToString();
    }
    
    public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !(left == right);
    
    public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right) => EqualityComparer<UploadedFileInfo>.Default.Equals(left, right);
    
    /// <summary>Returns the hash code for this instance.</summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    public override int GetHashCode()
    {
        // Keep this field set in step with Equals below, including any field added later.
        var hc = default(HashCode);
        hc.Add(this.UploadedFileName);
        hc.Add(this.Url);
        hc.Add(this.Id);
        return hc.ToHashCode();
    }
    
    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare to the current object. </param>
    /// <returns>
    /// true if the specified <see cref="object"/> is equal to the current object; otherwise, false.
    /// </returns>
    public override bool Equals(object obj) => obj is UploadedFileInfo other && this.Equals(other);
    
    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="other">The object to compare with the current object. </param>
    /// <returns>
    /// true if the specified object  is equal to the current object; otherwise, false.
    /// </returns>
    public bool Equals(UploadedFileInfo other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        
        if (other is null)
        {
            return false;
        }
        
        // Fields are checked in declaration order and stop at the first mismatch. The result is
        // the same in any order.
        return EqualityComparer<string>.Default.Equals(this.UploadedFileName, other.UploadedFileName) && EqualityComparer<string>.Default.Equals(this.Url, other.Url) && EqualityComparer<string>.Default.Equals(this.Id, other.Id);
    }
    
    /// <summary>
    /// Creates a new <see cref="UploadedFileInfo" /> that is a copy of the current instance.
    /// </summary>
    /// <returns>A new <see cref="UploadedFileInfo" /> that is a copy of this instance.</returns>
    public UploadedFileInfo Clone()
    {
        // Every property must be listed here, or the copy would silently leave new fields null.
        return new UploadedFileInfo { UploadedFileName = this.UploadedFileName, Url = this.Url, Id = this.Id };
    }
}
