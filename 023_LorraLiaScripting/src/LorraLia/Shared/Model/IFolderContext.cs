namespace LorraLia.Shared.Model;

/// <summary>
/// Runtime context of a folder, as <see cref="IAuraContext"/> is of an aura. Declared here, in the lowest part that
/// its users (023's scripting APIs, 011's script executors) both reference.
/// </summary>
public interface IFolderContext : IEyeContext
{
}
