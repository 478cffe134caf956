/*
 * A sealed record that adds no members to CsharpScriptTriggerPropertiesV2, so its state, equality
 * and id handling all come from that base.
 */
using Newtonsoft.Json;
using System;
using LorraLia.CsScriptAuras.Triggers.ExecuteScript;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Triggers;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript
{
    public sealed record CsharpScriptTriggerProperties : CsharpScriptTriggerPropertiesV2, IEquatable<CsharpScriptTriggerProperties>
    {
        public override string ToString()
        {
            return $"CsharpScriptTriggerProperties : {new { ScriptReferences, ProjectProperties.ProjectName, }}";
        }

        public override int GetHashCode()
        {
            // Wrapping the base hash in Combine mixes it once more but still depends only on base
            // state.
            return HashCode.Combine(base.GetHashCode());
        }

        public bool Equals(CsharpScriptTriggerProperties other)
        {
            return base.Equals(other);
        }
    }
}
