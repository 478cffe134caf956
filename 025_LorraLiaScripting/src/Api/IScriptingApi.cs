using System;

namespace LorraLia.Scripting.Api;

/// <summary>
/// Encapsulates some functionality, which user defined script code can utilize to interact with environment.
/// Implementatiton instance will be stored within script sandbox, sandboxed script will obtain a reference
/// to current instance via <see cref="IScriptSandbox"/> interface
/// </summary>
public interface IScriptingApi : IDisposable
{
    /// <summary>
    /// Name under which the API is exposed to scripts.
    /// </summary>
    string Name { get; }
}
