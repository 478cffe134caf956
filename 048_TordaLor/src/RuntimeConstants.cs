/// <summary>
/// Holds two protocol version strings, a current one and a legacy one.
/// </summary>
internal sealed class RuntimeConstants
{
    internal const string ProtocolVersion = "6.5.1.0";

    internal const string LegacyProtocolVersion = "3.4.0.0";
}
