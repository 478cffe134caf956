/*
 * Settings record for a tree-running action, holding evaluator properties, created eagerly, and a
 * version.
 */
#nullable enable
using System;

namespace LorraLia.DefaultAuras.Actions.ExecuteTree
{
    public sealed record ExecuteTreeActionProperties : LorraLia.Shared.Actions.AuraActionPropertiesBase
    {
        public LorraLia.Shared.Modularity.AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

        public override int Version { get; set; }
    }
}
