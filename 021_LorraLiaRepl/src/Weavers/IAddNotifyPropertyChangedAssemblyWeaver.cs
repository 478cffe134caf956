namespace LorraLia.Repl.Weavers;

/// <summary>
/// Weaver that turns property setters of types having RaiseAndSetIfChanged into notifying setters.
/// </summary>
public interface IAddNotifyPropertyChangedAssemblyWeaver : IReplAssemblyWeaver
{
}
