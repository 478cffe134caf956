/*
 * Settings record for a node that sets a script variable: its name, its value as text, its scope
 * and type, and project settings.
 */
#pragma warning disable CS8669

using System;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    public sealed record SetVariableNodeProperties : BTActionNodePropertiesBase, IEquatable<SetVariableNodeProperties>
    {
        /// <summary>
        /// A new record holds null in both strings, while scope and type start at the enums' zero
        /// value.
        /// </summary>
        public string? VariableName { get; set; }
        public string? VariableValueAsString { get; set; }
        public BTScriptVariableScope VariableScope { get; set; }
        public BTScriptVariableType VariableType { get; set; }
        
        /// <summary>
        /// Created fresh, so a new record never holds null here.
        /// </summary>
        public EyeProjectProperties ProjectProperties { get; set; } = new();

        public override int Version
        {
            get => base.Version;
            set => base.Version = value;
        }
    }
}
