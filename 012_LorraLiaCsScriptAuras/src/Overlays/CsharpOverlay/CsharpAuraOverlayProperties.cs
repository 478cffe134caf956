/*
 * Holds the settings of an overlay backed by a C# script project: a browser hotkey flag, the
 * project properties and the script references, with Version starting at 10. Linked aura and
 * folder ids and id renaming go through ScriptReferences alone. Equality and hashing use the base
 * result plus ScriptReferences and ProjectProperties. EnableBrowserHotkeys takes part in neither,
 * so two instances that differ only in that flag compare equal and hash alike.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Guid = System.Guid;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay
{
    public sealed record CsharpAuraOverlayProperties : AuraOverlayPropertiesBase, IHasLinkedAuraIds, IEquatable<CsharpAuraOverlayProperties>
    {
        public override int Version { get; set; } = 10;
        
        public bool EnableBrowserHotkeys { get; set; }

        /// <summary>
        /// Left null by default until a project is set; ToString reads its ProjectName.
        /// </summary>
        public LorraLia.Scripting.Projects.EyeProjectProperties ProjectProperties { get; set; } = default;
        
        public AuraEvaluatorProperties ScriptReferences { get; set; } = new();
        
        /// <summary>
        /// Built from the aura ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => Enumerable.Empty<string>()
            .Concat(ScriptReferences.LinkedAuraIds.EmptyIfNull())
            .ToArray();
        
        /// <summary>
        /// Gives the folder ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences.LinkedFolderIds;

        public void ReplaceId(string previousId, string newId)
        {
            // Project properties are not touched here; only ids held by the references are
            // renamed.
            ScriptReferences.ReplaceId(previousId, newId); 
        }

        public override string ToString()
        {
            // The project name is printed under the label ProjectFolderName.
            return $"CsharpAuraOverlayProperties : {new {ScriptReferences, ProjectFolderName = ProjectProperties.ProjectName, }}";
        }

        public override int GetHashCode()
        {
            // HashCode.Combine accepts null members, counting each as 0.
            return HashCode.Combine(base.GetHashCode(), ScriptReferences, ProjectProperties);
        }

        public bool Equals(CsharpAuraOverlayProperties other)
        {
            return base.Equals(other) &&
                   Equals(ScriptReferences, other.ScriptReferences) &&
                   Equals(ProjectProperties, other.ProjectProperties);
        }
    }
}
