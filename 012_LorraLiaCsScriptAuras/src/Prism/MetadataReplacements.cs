/*
 * Supplies a single metadata replacement that pairs the quoted placeholder text with a
 * pretty-printed object carrying the overlay clock, visual clock and native frame delta constants
 * from AuraOverlayConstants.
 */
using System.Collections.Generic;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Window;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Prism;

public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    public IEnumerable<MetadataReplacement> Replacements { get; } = new MetadataReplacement[]
    {
        new(
            "\"[*@quality*]\"",
            new
            {
                Clock = AuraOverlayConstants.OverlayClockHz,
                VisualClock = AuraOverlayConstants.OverlayVisualClockHz,
                Duration = AuraOverlayConstants.OverlayNativeFrameDelta,
            }.ToPrettyString())
    };
}
