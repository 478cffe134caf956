/*
 * Lightweight folder view over a raw JSON token, rendered as text with "Group", its id, name and
 * path, and the base record's version.
 */
using LorraLia.UI.Core.Models;
using Newtonsoft.Json.Linq;

namespace LorraLia.UI.AuraTree.ViewModels;

public sealed record AuraFolderPropertiesSlim(JToken Token) : EyeItemPropertiesSlim(Token), IAuraFolderProperties
{
    public override string ToString()
    {
        return $"Group {Id}: {Name} ({Path}), version {base.Version}";
    }
}
