/*
 * Versioned settings record holding the region selection hotkey as text.
 */
namespace LorraLia.DefaultAuras.Prism;

public sealed record DefaultAurasConfig : IPoeEyeConfigVersioned
{
    public string RegionSelectHotkey { get; set; }

    public int Version { get; set; }
}
