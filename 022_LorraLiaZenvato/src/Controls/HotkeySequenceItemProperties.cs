using LorraLia.Shared.Model;

namespace LorraLia.Zenvato.Controls
{
    /// <summary>
    /// Saved form of a hotkey press step.
    /// </summary>
    public sealed record HotkeySequenceHotkeyProperties : AuraPropertiesBase
    {
        public override int Version { get; set; }
    }

    /// <summary>
    /// Saved form of a pause step.
    /// </summary>
    public sealed record HotkeySequenceDelayProperties : AuraPropertiesBase
    {
        public override int Version { get; set; }
    }

    /// <summary>
    /// Saved form of a text step.
    /// </summary>
    public sealed record HotkeySequenceTextProperties : AuraPropertiesBase
    {
        public override int Version { get; set; }
    }
}
