/*
 * View model for an update changelog. It keeps the clock, the changelog entries and their HTML
 * passed to the constructor, plus a settable latest version.
 */
using System;
using LorraLia.Loader.Api;
using LorraLia.Web.Shared.Scaffolding;
using TordaLor;
using Version = System.Version;

namespace LorraLia.UI.Updater;

public sealed class UpdaterChangelogViewModel : DisposableReactiveComponent
{
    /// <summary>
    /// The hub's changelog: its entries and their text as HTML.
    /// </summary>
    public UpdaterChangelogViewModel(IClock clock, ChangelogEntry[] changelogs, string html)
    {
        Clock = clock;
        Changelogs = changelogs;
        // This is false for both a null array and an empty one. It is computed once, so later
        // changes to Changelogs do not update it.
        HasChangelogs = changelogs is { Length: > 0 };
        Html = html;
    }

    public IClock Clock { get; }

    public Version LatestVersion { get; set; }

    public bool HasChangelogs { get; }
    public ChangelogEntry[] Changelogs { get; set; }

    public string Html { get; }
}
