namespace LorraLia.Blazor.Controls;

/// <summary>
/// Shows the login popup of the loader; the login widget injects it.
/// </summary>
public interface ILoginPopupDisplayer
{
}
