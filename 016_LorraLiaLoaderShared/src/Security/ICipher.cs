namespace LorraLia.Loader.Shared.Security
{
	/// <summary>
	/// Symmetric contract: Decrypt with the same password reverses Encrypt.
	/// </summary>
	public interface ICipher
	{
		byte[] Encrypt(string password, byte[] data);

		byte[] Decrypt(string password, byte[] data);
	}
}
