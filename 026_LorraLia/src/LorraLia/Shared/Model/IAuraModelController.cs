namespace LorraLia.Shared.Model;

/// <summary>
/// Controls the aura a model belongs to, e.g. from its overlay.
/// </summary>
public interface IAuraModelController
{
    Task Disable();
}
