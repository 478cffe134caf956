/*
 * Reactive component carrying one settable flag, ShowList, for its markup.
 */
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared;

public class CreditsScreen : BlazorReactiveComponent
{
    public bool ShowList { get; set; }
}
