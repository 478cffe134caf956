namespace LorraLia.Blazor.Controls;

/// <summary>
/// The login widget's popup displayer; the popup itself is the hub connection popup, which the widget's
/// view opens.
/// </summary>
internal sealed class DefaultLoginPopupDisplayer : ILoginPopupDisplayer
{
}
