using System.Reflection;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Version of the running client as shown to the user (only the script serializer reads it).
/// </summary>
public interface IEyeServerApi
{
    public static string ClientVersionAsString =>
        (Assembly.GetEntryAssembly() ?? typeof(IEyeServerApi).Assembly).GetName().Version?.ToString() ?? "0.0.0.0";
}
