namespace LorraLia.Blazor.Controls;

/// <summary>
/// The login widget's popup displayer. Its interface has no members: the widget signs in through the browser
/// authentication service, and the hub login popup itself is the hub connection popup.
/// </summary>
internal sealed class DefaultLoginPopupDisplayer : ILoginPopupDisplayer
{
}
