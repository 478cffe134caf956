/*
 * Lists the aura and folder ids an object refers to, and rewrites one id to another.
 */
using System.Collections.Generic;

namespace LorraLia.Shared;

public interface IHasLinkedAuraIds
{
    IReadOnlyList<string> LinkedAuraIds { get; }

    IReadOnlyList<string> LinkedFolderIds { get; }
    
    void ReplaceId(string previousId, string newId);
}
