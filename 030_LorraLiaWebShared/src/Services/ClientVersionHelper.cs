using System;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Web.Shared.Services;

/// <summary>
/// Reads the product and its version from a User-Agent value made of "Product/Version" tokens,
/// e.g. "LorraLia/1.2.3 grpc-dotnet/2.0"; the first token naming a known product wins.
/// </summary>
public static class ClientVersionHelper
{
    public static bool TryParseUserAgent(string userAgent, out Version version)
    {
        return TryParseUserAgent(userAgent, out version, out _);
    }

    public static bool TryParseUserAgent(string userAgent, out Version version, out ClientProduct clientProduct)
    {
        version = null;
        clientProduct = default;
        if (string.IsNullOrWhiteSpace(userAgent))
        {
            return false;
        }

        foreach (var token in userAgent.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = token.IndexOf('/');
            if (separator <= 0 ||
                !Enum.TryParse<ProductType>(token[..separator], ignoreCase: true, out var productType) ||
                !Enum.IsDefined(productType) ||
                !Version.TryParse(token[(separator + 1)..], out var productVersion))
            {
                continue;
            }

            version = productVersion;
            clientProduct = new ClientProduct(productType, productVersion);
            return true;
        }

        return false;
    }
}
