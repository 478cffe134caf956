/*
 * Holds a user name and post content as a mutable value object whose equality, hash and copy all
 * use both strings.
 */
using System;
using System.Buffers.Binary;
using Google.Protobuf;
namespace LorraLia.Loader.Shared.Api
{
public sealed class UserPost : IEquatable<UserPost> {
    public string UserName { get; set; }
    
    public string Content { get; set; }

    public override string ToString() => $"VerifyUploadViewModel, UserName: {UserName}, Content: {Content}";

    public static bool operator !=(UserPost left, UserPost right) => !Equals(left, right);

    public static bool operator ==(UserPost left, UserPost right) => Equals(left, right);

    public override int GetHashCode() {
        unchecked {
            // Shifts the UserName hash by multiplying by 397 before XOR, so swapping the two
            // values usually changes the result; a null field adds 0, so two null fields hash to
            // 0.
            return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^ (Content != null ? Content.GetHashCode() : 0);
        }
    }

    public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is UserPost other && Equals(other);

    public bool Equals(UserPost other) => ReferenceEquals(this, other) || !ReferenceEquals(other, null) && string.Equals(UserName, other.UserName) && string.Equals(Content, other.Content);

    /// <summary>
    /// Setting a property on the returned copy leaves this instance unchanged.
    /// </summary>
    public UserPost CopyUserPost() {
        return new UserPost
        {
            UserName = UserName,
            Content = Content,
        };
    }

}

}
