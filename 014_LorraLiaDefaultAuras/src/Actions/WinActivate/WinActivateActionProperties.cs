/*
 * Settings for a window-activation action: a window match expression plus a timeout that defaults
 * to ten seconds.
 */
using System;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.Serializing;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Actions.WinActivate;

public sealed record WinActivateActionProperties : AuraActionPropertiesBase, IEquatable<WinActivateActionProperties>
{
    public WindowMatchExpression WindowMatchParams { get; set; }

    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

    public override int Version { get; set; } = SwitchActionsVersion.ActionsOverhaulVersion;

    public override string ToString()
    {
        // Displays the inherited Name rather than anything about the window match.
        return Name;
    }
}
