using System.Collections.Generic;
using System.Linq;
using LorraLia.CsScriptAuras.Scripting;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptSourceBuilder
{
    /// <summary>
    /// The script and every script it reaches through its references, each once; the walk visits
    /// the root first, so reversing it puts referenced scripts ahead of the scripts that use them.
    /// </summary>
    private static IEnumerable<IUserScript> GetAllReferencedScripts(IUserScript script)
    {
        var references = new HashSet<IUserScript>();
        PopulateReferences(script, references);
        return references.Reverse().ToArray();
    }
}
