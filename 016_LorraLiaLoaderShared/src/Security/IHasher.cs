using TordaLor;

namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// Hashes either raw bytes or a string into a string result.
/// </summary>
public interface IHasher
{
	string ComputeHash(byte[] blob);

	string ComputeHash(string blob);
}
