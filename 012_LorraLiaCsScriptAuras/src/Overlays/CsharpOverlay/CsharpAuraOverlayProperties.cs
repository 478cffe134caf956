using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using TordaLor.Prism;
using Guid = System.Guid;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay
{
    /// <summary>
    /// Overlay settings for a script project; equality adds references and project settings to the
    /// base overlay fields.
    /// </summary>
    public sealed record CsharpAuraOverlayProperties : AuraOverlayPropertiesBase, IHasLinkedAuraIds, IEquatable<CsharpAuraOverlayProperties>
    {
        public override int Version { get; set; } = 10;
        
        public bool EnableBrowserHotkeys { get; set; }

        /// <summary>
        /// Left null by default until a project is set; ToString reads its FolderName.
        /// </summary>
        public LorraLia.Scripting.Projects.EyeProjectProperties ProjectProperties { get; set; } = default;
        
        public AuraEvaluatorProperties ScriptReferences { get; set; } = AuraEvaluatorProperties.Default;
        
        /// <summary>
        /// Built from the script folders of the references; a null folder list yields an empty
        /// array.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => Enumerable.Empty<string>()
            .Concat(ScriptReferences.ScriptFolders.EmptyIfNull())
            .ToArray();
        
        /// <summary>
        /// Gives the aura ids of the references under a folder name.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences.AuraIds;

        public void ReplaceId(string previousId, string newId)
        {
            ScriptReferences = ScriptReferences.ReplaceId(previousId, newId); 
        }

        public override string ToString()
        {
            return $"CsharpAuraOverlayProperties : {new {ScriptReferences, ProjectFolderName = ProjectProperties.FolderName, Visibility, Host, ParentClientAreaCoords, ClickThroughType, HideWithHost, HideWhenHostNotInForeground, HideWhenHostClientAreaIsNotAvailable, RestorePositionOnStart, State, }}";
        }

        /// <summary>
        /// EnableBrowserHotkeys is in neither the hash nor Equals, so instances differing only
        /// there compare equal.
        /// </summary>
        public override int GetHashCode()
        {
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
