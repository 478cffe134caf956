using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TordaLor.Modularity;
using SixLabors.ImageSharp;

namespace LorraLia.UI.Prism.Modularity;

/// <summary>
/// Stores the main window's layout and behaviour preferences as a versioned config record. Its
/// first-run defaults are an expanded list 340 wide, a secondary panel 100 high, a taskbar entry
/// and the normal window state. Equality is written by hand over every property, while the hash and
/// ToString cover only some of them.
/// </summary>
public sealed record LorraLiaMainWindowConfig : IPoeEyeConfigVersioned, IEquatable<LorraLiaMainWindowConfig>
{
    /// <summary>
    /// Bounds are compared exactly as floats, so a window moved by half a unit counts as a changed
    /// config.
    /// </summary>
    public RectangleF MainWindowBounds { get; set; }

    public double ListWidth { get; set; } = 340;

    public bool ListIsExpanded { get; set; } = true;

    public double SecondaryPanelHeight { get; set; } = 100;

    public bool StartMinimized { get; set; }

    public bool MinimizeToTray { get; set; }

    public bool ShowInTaskbar { get; set; } = true;

    public bool ShowInTray { get; set; }

    public bool Topmost { get; set; }

    public bool ShowEventLog { get; set; }

    public bool LicenseAgreementAccepted { get; set; }

    public bool PauseAurasWhenWindowIsActive { get; set; }

    public bool HandleLorraLiaLinks { get; set; }

    public bool IsBlazorMode { get; set; }

    /// <summary>
    /// The converter writes the state by name in JSON instead of as its numeric value, so a saved
    /// file reads Normal rather than a number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public WindowState WindowState { get; set; } = WindowState.Normal;

    public int Version { get; set; }

    /// <summary>
    /// Leaves out ShowInTaskbar, ShowInTray, HandleLorraLiaLinks, IsBlazorMode and Version.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(MainWindowBounds)}: {MainWindowBounds}, " +
               $"{nameof(ListWidth)}: {ListWidth}, " +
               $"{nameof(LicenseAgreementAccepted)}: {LicenseAgreementAccepted}, " +
               $"{nameof(StartMinimized)}: {StartMinimized}, " +
               $"{nameof(MinimizeToTray)}: {MinimizeToTray}, " +
               $"{nameof(Topmost)}: {Topmost}, " +
               $"{nameof(ListIsExpanded)}: {ListIsExpanded}, " +
               $"{nameof(ShowEventLog)}: {ShowEventLog}, " +
               $"{nameof(PauseAurasWhenWindowIsActive)}: {PauseAurasWhenWindowIsActive}, " +
               $"{nameof(SecondaryPanelHeight)}: {SecondaryPanelHeight}, " +
               $"{nameof(WindowState)}: {WindowState}";
    }

    /// <summary>
    /// Every property except ShowInTaskbar and ShowInTray feeds the hash. Because Equals also
    /// checks those two, equal configs still hash alike, and configs that differ only in them
    /// simply collide.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = new HashCode();
            hashCode.Add(MainWindowBounds);
            hashCode.Add(ListWidth);
            hashCode.Add(ListIsExpanded);
            hashCode.Add(SecondaryPanelHeight);
            hashCode.Add(StartMinimized);
            hashCode.Add(MinimizeToTray);
            hashCode.Add(Topmost);
            hashCode.Add(ShowEventLog);
            hashCode.Add(LicenseAgreementAccepted);
            hashCode.Add(PauseAurasWhenWindowIsActive);
            hashCode.Add(HandleLorraLiaLinks);
            hashCode.Add(IsBlazorMode);
            hashCode.Add(WindowState);
            hashCode.Add(Version);
            return hashCode.ToHashCode();
        }
    }

    public bool Equals(LorraLiaMainWindowConfig other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The sizes are compared with double.Equals, under which NaN equals NaN, unlike with the
        // == operator.
        return !ReferenceEquals(null, other) &&
               MainWindowBounds.Equals(other.MainWindowBounds) &&
               ListWidth.Equals(other.ListWidth) &&
               ListIsExpanded == other.ListIsExpanded  &&
               SecondaryPanelHeight.Equals(other.SecondaryPanelHeight) &&
               StartMinimized == other.StartMinimized &&
               MinimizeToTray == other.MinimizeToTray &&
               ShowInTaskbar == other.ShowInTaskbar &&
               ShowInTray == other.ShowInTray &&
               Topmost == other.Topmost &&
               ShowEventLog == other.ShowEventLog &&
               LicenseAgreementAccepted == other.LicenseAgreementAccepted &&
               PauseAurasWhenWindowIsActive == other.PauseAurasWhenWindowIsActive &&
               HandleLorraLiaLinks == other.HandleLorraLiaLinks &&
               IsBlazorMode == other.IsBlazorMode &&
               WindowState == other.WindowState && 
               Version == other.Version;
    }
}
