using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class LoginRequest : IEquatable<LoginRequest>
{
    private string username;
    private string passwordHash;
    private string clientVersion;
    private string userIp;
    private string machineName;
    private string environmentInfo;

    private Type EqualityContract => typeof (LoginRequest);

    public string Username
    {
        get
        {
            return this.username;
        }
        set
        {
            this.username = value;
        }
    }

    public string PasswordHash
    {
        get
        {
            return this.passwordHash;
        }
        set
        {
            this.passwordHash = value;
        }
    }

    public string ClientVersion
    {
        get
        {
            return this.clientVersion;
        }
        set
        {
            this.clientVersion = value;
        }
    }

    public string UserIp
    {
        get
        {
            return this.userIp;
        }
        set
        {
            this.userIp = value;
        }
    }

    public string MachineName
    {
        get
        {
            return this.machineName;
        }
        set
        {
            this.machineName = value;
        }
    }

    public string EnvironmentInfo
    {
        get
        {
            return this.environmentInfo;
        }
        set
        {
            this.environmentInfo = value;
        }
    }

    public static bool operator !=(LoginRequest r1, LoginRequest r2)
    {
        // Inequality is defined through ==, so any change to the equality rules only has to be
        // made in == and Equals.
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(LoginRequest r1, LoginRequest r2)
    {
        // Reference identity is checked first. This covers two nulls and the same instance without
        // touching any fields.
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        // A null right operand is handled inside Equals, so only a null left operand needs its own
        // branch here.
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        // Hash fields are folded in the same order Equals compares them, each step multiplying the
        // running value by the ResourceArrays factor. Keep this field list in step with Equals, or
        // equal objects could hash differently.
        return (((((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.username)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.passwordHash)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.clientVersion)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.userIp)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.machineName)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.environmentInfo);
    }

    public override bool Equals(object other)
    {
        // Any non-LoginRequest argument becomes null through the as cast and is then handled by
        // the null check in the typed overload.
        return this.Equals(other as LoginRequest);
    }

    public bool Equals(LoginRequest other)
    {
        // The type contract is checked before the fields. Because the class is sealed it always
        // matches for non-null input, but it keeps the comparison shape shared by every contract
        // here.
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        // Null strings compare equal to each other through the default comparer. A null and an
        // empty string do not.
        if (!EqualityComparer<string>.Default.Equals(this.username, other.username))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.passwordHash, other.passwordHash))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.clientVersion, other.clientVersion))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.userIp, other.userIp))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.machineName, other.machineName))
            return ResourceArrays.GetInt(1) != 0;
        return EqualityComparer<string>.Default.Equals(this.environmentInfo, other.environmentInfo);
    }

    /// <summary>
    /// Clone builds a shallow copy through the copy constructor. The fields are immutable strings,
    /// so the copy shares nothing mutable with the original.
    /// </summary>
    public LoginRequest Clone()
    {
        return new LoginRequest(this);
    }

    public LoginRequest()
    {
    }
}

public sealed partial class LicenseResponse : IEquatable<LicenseResponse>
{
    private Version serverVersion;
    private string license;
    private string token;
    private IDictionary<string, string> assemblyKeyByName;

    private Type EqualityContract => typeof (LicenseResponse);

    public Version ServerVersion
    {
        get
        {
            return this.serverVersion;
        }
        set
        {
            this.serverVersion = value;
        }
    }

    public string License
    {
        get
        {
            return this.license;
        }
        set
        {
            this.license = value;
        }
    }

    public string Token
    {
        get
        {
            return this.token;
        }
        set
        {
            this.token = value;
        }
    }

    public IDictionary<string, string> AssemblyKeyByName
    {
        get
        {
            return this.assemblyKeyByName;
        }
        set
        {
            this.assemblyKeyByName = value;
        }
    }

    public static bool operator !=(LicenseResponse r1, LicenseResponse r2)
    {
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(LicenseResponse r1, LicenseResponse r2)
    {
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        // The map's hash comes from the same default comparer, which keeps it consistent with
        // Equals: distinct map instances usually hash differently even when their contents match.
        return (((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<Version>.Default.GetHashCode(this.serverVersion)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.license)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.token)) * ResourceArrays.GetInt(42) + EqualityComparer<IDictionary<string, string>>.Default.GetHashCode(this.assemblyKeyByName);
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as LicenseResponse);
    }

    public bool Equals(LicenseResponse other)
    {
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<Version>.Default.Equals(this.serverVersion, other.serverVersion))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.license, other.license))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.token, other.token))
            return ResourceArrays.GetInt(1) != 0;
        // The key map is compared through the default comparer, so equality here rests on the
        // dictionary type's own Equals. For a plain Dictionary that is reference identity, so two
        // replies with the same keys in separate map instances do not compare equal.
        return EqualityComparer<IDictionary<string, string>>.Default.Equals(this.assemblyKeyByName, other.assemblyKeyByName);
    }

    public LicenseResponse Clone()
    {
        // The copy keeps whatever the copy constructor assigns for the key map. If that is the
        // same dictionary reference, edits to it show through in both objects.
        return new LicenseResponse(this);
    }

    public LicenseResponse()
    {
    }
}

/// <summary>
/// Stored login identity. Equality and hashing cover only the name and the password hash.
/// </summary>
public sealed class Credentials : IEquatable<Credentials>
{
    private string username;
    private string passwordHash;

    private Type EqualityContract => typeof (Credentials);

    public string Username
    {
        get
        {
            return this.username;
        }
        set
        {
            this.username = value;
        }
    }

    public string PasswordHash
    {
        get
        {
            return this.passwordHash;
        }
        set
        {
            this.passwordHash = value;
        }
    }

    public static bool operator !=(Credentials r1, Credentials r2)
    {
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(Credentials r1, Credentials r2)
    {
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        return (EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.username)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.passwordHash);
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as Credentials);
    }

    public bool Equals(Credentials other)
    {
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.username, other.username))
            return ResourceArrays.GetInt(1) != 0;
        return EqualityComparer<string>.Default.Equals(this.passwordHash, other.passwordHash);
    }

    public Credentials Clone()
    {
        return new Credentials(this);
    }

    /// <summary>
    /// Copies field by field. Strings are immutable, so sharing the references is enough for an
    /// independent copy.
    /// </summary>
    private Credentials(Credentials other)
    {
        this.username = other.username;
        this.passwordHash = other.passwordHash;
    }

    public Credentials()
    {
    }
}

public sealed partial class ShareCreateRequest : IEquatable<ShareCreateRequest>
{
    private string username;
    private string clientVersion;
    private string content;

    private Type EqualityContract => typeof (ShareCreateRequest);

    public string Username
    {
        get
        {
            return this.username;
        }
        set
        {
            this.username = value;
        }
    }

    public string ClientVersion
    {
        get
        {
            return this.clientVersion;
        }
        set
        {
            this.clientVersion = value;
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

    public static bool operator !=(ShareCreateRequest r1, ShareCreateRequest r2)
    {
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(ShareCreateRequest r1, ShareCreateRequest r2)
    {
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        return ((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.username)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.clientVersion)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.content);
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as ShareCreateRequest);
    }

    public bool Equals(ShareCreateRequest other)
    {
        if ((object) other == null)
            return ResourceArrays.GetInt(1) != 0;
        if (this.EqualityContract != other.EqualityContract)
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.username, other.username))
            return ResourceArrays.GetInt(1) != 0;
        if (!EqualityComparer<string>.Default.Equals(this.clientVersion, other.clientVersion))
            return ResourceArrays.GetInt(1) != 0;
        return EqualityComparer<string>.Default.Equals(this.content, other.content);
    }

    public ShareCreateRequest Clone()
    {
        return new ShareCreateRequest(this);
    }

    public ShareCreateRequest()
    {
    }
}

/// <summary>
/// Reply to share creation, carrying only the identifier used later to fetch the share.
/// </summary>
public sealed class ShareIdResponse : IEquatable<ShareIdResponse>
{
    private string id;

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
        return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
    }

    public static bool operator ==(ShareIdResponse r1, ShareIdResponse r2)
    {
        if ((object) r1 == (object) r2)
            return ResourceArrays.GetInt(0) != 0;
        if ((object) r1 == null)
            return ResourceArrays.GetInt(1) != 0;
        return r1.Equals(r2);
    }

    public override int GetHashCode()
    {
        return EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(this.id);
    }

    public override bool Equals(object other)
    {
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

    private ShareIdResponse(ShareIdResponse other)
    {
        this.id = other.id;
    }

    public ShareIdResponse()
    {
    }
}

/// <summary>
/// Payload returned when a share is fetched by its identifier.
/// </summary>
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

/// <summary>
/// RestEase contract for the share service. Routes are relative to the client's base address.
/// </summary>
public interface IShareApi
{
    public static readonly string AssemblyVersion;

    [Post("api/share/new")]
    Task<ShareIdResponse> CreateShare([Body] ShareCreateRequest request);

    /// <summary>
    /// Fetching also uses POST. Any shareId passed in is inserted into the path segment, and the
    /// default RestEase behaviour is to escape it.
    /// </summary>
    [Post("api/share/{shareId}")]
    Task<ShareContent> FetchShare([Path("shareId")] string shareId);

    /// <summary>
    /// Runs once, before the first use of AssemblyVersion. It reads the version from the assembly
    /// that holds this interface.
    /// </summary>
    static IShareApi()
    {
        Version version = typeof (IShareApi).Assembly.GetName().Version;
        string str;
        // GetName().Version can be null, so both the null version and the null string fall through
        // to the localized fallback.
        if (version == null)
        {
            str = (string) null;
        }
        else
        {
            str = version.ToString();
        }
        if (str == null)
        {
            // AssemblyVersion is never left null here: when the assembly carries no version, the
            // localized string is used instead.
            str = LocalizedStrings.GetString(6032);
        }
        AssemblyVersion = str;
    }
}
