using System;
using System.Collections.Generic;
using LorraLia.Scripting.Projects;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

/// <summary>
/// The links of a script project, read beside those of the script references. A project
/// (EyeProjectProperties) holds files, package references and resources, none of which names an aura
/// or a folder, so it links none and an id rename leaves it as it is.
/// </summary>
internal static class EyeProjectPropertiesLinks
{
    extension(EyeProjectProperties properties)
    {
        public IReadOnlyList<string> LinkedAuraIds => Array.Empty<string>();

        public IReadOnlyList<string> LinkedFolderIds => Array.Empty<string>();

        public void ReplaceId(string previousId, string newId)
        {
        }
    }
}
