/*
 * Conflict outcomes: None, Cancel, and single and All forms of Ignore, Replace and Copy.
 */
using LorraLia.UI.Core.Models;

namespace LorraLia.UI.Core.Services
{
    public enum ConflictResolution
    {
        None,
        Cancel,
        Ignore,
        Replace,
        Copy,
        IgnoreAll,
        ReplaceAll,
        CopyAll,
    }
}
