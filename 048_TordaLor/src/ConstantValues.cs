/// <summary>
/// Exposes two version strings as compile-time constants.
/// </summary>
internal sealed class ConstantValues
{
internal const string ProductVersion = "6.5.1.0";

internal const string MinimumVersion = "3.4.0.0";
}
