namespace LorraLia.Loader.Shared.Security;

/// <summary>
/// Reverses a purpose-bound transform applied by the client, such as the protected password sent
/// with a sign-in request.
/// </summary>
public interface ICryptoTransformProcessor
{
    string TransformToString(string value, string purpose);
}
