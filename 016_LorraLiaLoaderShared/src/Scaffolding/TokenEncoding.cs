namespace LorraLia.Loader.Shared.Scaffolding;

using System.Security.Cryptography;

/// <summary>
/// Holds no members; only the System.Security.Cryptography import is present.
/// </summary>
public static class TokenEncoding
{
}
