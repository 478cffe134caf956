/*
 * Versioned editor settings record, including whether tree instructions are hidden.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Prism;

public sealed record BTEditorConfig : IPoeEyeConfigVersioned
{
    public int Version { get; set; }

    public bool HideTreeInstructions { get; set; }
}
