/*
 * Holds the data shapes for creating and reading a share, and the RestEase calls that carry them:
 * CreateShare posts a ShareCreateRequest body and yields a ShareIdResponse, and FetchShare yields
 * a ShareContent. Both models compare by value. == checks for the same reference and for a null
 * left side, then defers to Equals, which checks EqualityContract and then each string field. Hash
 * codes and boolean outcomes come from ResourceArrays.GetInt lookups, so changing those values
 * changes both equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public sealed class ShareIdResponse : IEquatable<ShareIdResponse>
{
    private string id;

    /// <summary>
    /// Equals requires both sides to report the same contract type, and because the class is sealed
    /// this is always ShareIdResponse.
    /// </summary>
    private Type EqualityContract => typeof (ShareIdResponse);

    public string Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    public static bool operator !=(ShareIdResponse r1, ShareIdResponse r2)
    {
        // Inequality is derived from ==, so the two operators stay tied to one equality check.
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(ShareIdResponse r1, ShareIdResponse r2)
    {
        // The object casts force a reference comparison and avoid recursing into this operator.
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        // Only the left side is null-checked here; a null right side reaches Equals, which handles
        // it.
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        // The type hash is scaled by the GetInt(42) multiplier and the id hash is added; the
        // default comparer hashes a null id without throwing.
        return EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.id);
    }

    public override bool Equals(object other)
    {
        // A non-ShareIdResponse argument becomes null through as and takes the null branch of the
        // typed Equals.
        return this.Equals(other as ShareIdResponse);
    }

    public bool Equals(ShareIdResponse other)
    {
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        return EqualityComparer<string>.Default.Equals(this.id, other.id);
    }

    public ShareIdResponse Clone()
    {
        return new ShareIdResponse(this);
    }

    /// <summary>
    /// Copy constructor behind Clone; strings are immutable, so sharing the reference is enough.
    /// </summary>
    private ShareIdResponse(ShareIdResponse other)
    {
        this.id = other.id;
    }

    public ShareIdResponse()
    {
    }
}

public sealed class ShareContent : IEquatable<ShareContent>
{
    private string userName;
    private string content;

    private Type EqualityContract => typeof (ShareContent);

    public string UserName
    {
        get
        {
            return this.userName;
        }
        set
        {
            this.userName = value;
        }
    }

    public string Content
    {
        get
        {
            return this.content;
        }
        set
        {
            this.content = value;
        }
    }

    public static bool operator !=(ShareContent r1, ShareContent r2)
    {
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(ShareContent r1, ShareContent r2)
    {
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        // Does one multiply-and-add per field, userName before content; keep the field set in step
        // with Equals.
        return (EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.userName)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.content);
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as ShareContent);
    }

    public bool Equals(ShareContent other)
    {
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        // The first field mismatch returns early.
        if (!EqualityComparer<string>.Default.Equals(this.userName, other.userName))
            return ResourceArrays.GetInt(1) != 0;
        return EqualityComparer<string>.Default.Equals(this.content, other.content);
    }

    public ShareContent Clone()
    {
        return new ShareContent(this);
    }

    private ShareContent(ShareContent other)
    {
        this.userName = other.userName;
        this.content = other.content;
    }

    public ShareContent()
    {
    }
}

public partial interface IShareApi
{
    /// <summary>
    /// RestEase generates the implementation from these attributes and serializes the request as
    /// the POST body.
    /// </summary>
    [Post("api/share/new")]
    Task<ShareIdResponse> CreateShare([Body] ShareCreateRequest request);

    /// <summary>
    /// The shareId argument fills the {shareId} route placeholder, and the POST carries no body.
    /// </summary>
    [Post("api/share/{shareId}")]
    Task<ShareContent> FetchShare([Path("shareId")] string shareId);
}
