using Microsoft.AspNetCore.DataProtection;

namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// Reverses values protected through ASP.NET Core data protection with a protector made for the
/// given purpose; a value protected for another purpose or with other keys fails to unprotect.
/// </summary>
public sealed class DataProtectionCryptoTransformProcessor : ICryptoTransformProcessor
{
    private readonly IDataProtectionProvider dataProtectionProvider;

    public DataProtectionCryptoTransformProcessor(IDataProtectionProvider dataProtectionProvider)
    {
        this.dataProtectionProvider = dataProtectionProvider;
    }

    public string TransformToString(string value, string purpose)
    {
        return dataProtectionProvider.CreateProtector(purpose).Unprotect(value);
    }
}
