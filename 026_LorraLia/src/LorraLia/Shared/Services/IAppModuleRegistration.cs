namespace LorraLia.Shared.Services;

/// <summary>
/// Direct metadata for an app module.
/// </summary>
public interface IAppModuleRegistration
{
    /// <summary>
    /// Unique name identifying this module
    /// </summary>
    string ModuleName { get; }
    
    /// <summary>
    /// Assembly name for this module
    /// </summary>
    string AssemblyName { get; }
    
    /// <summary>
    /// List of module names this module depends on
    /// </summary>
    IReadOnlyList<string> Dependencies { get; }
}
