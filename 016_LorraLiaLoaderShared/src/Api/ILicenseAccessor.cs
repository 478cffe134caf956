namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Gives Blazor components (login widget, hub account panel, aura tree) the active licence and its username.
/// </summary>
public interface ILicenseAccessor : ILicenseProvider
{
}
