/*
 * Holds the serializable settings of a web UI overlay: project properties, script references, a
 * browser hotkey flag and a version, with linked aura and folder ids read from the script
 * references.
 */
using System.Collections.Generic;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using Newtonsoft.Json;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public sealed record WebUIOverlayProperties : AuraOverlayPropertiesBase, IHasLinkedAuraIds
    {
        public EyeProjectProperties ProjectProperties { get; set; }

        public AuraEvaluatorProperties ScriptReferences { get; set; }
        
        /// <summary>
        /// Derived from ScriptReferences, so these lists are not serialized.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => ScriptReferences?.LinkedAuraIds ?? Array.Empty<string>();
        
        /// <summary>
        /// Falls back to an empty array, never null, when ScriptReferences is unset.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences?.LinkedFolderIds ?? Array.Empty<string>();

        /// <summary>
        /// Does nothing when ScriptReferences is null; otherwise the id swap is left to it.
        /// </summary>
        public void ReplaceId(string previousId, string newId)
        {
            ScriptReferences?.ReplaceId(previousId, newId);
        }

        public bool EnableBrowserHotkeys { get; set; }
        
        public override int Version { get; set; }
    }
}
