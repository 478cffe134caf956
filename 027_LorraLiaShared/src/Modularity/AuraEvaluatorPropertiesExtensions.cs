using System;
using System.Linq;

namespace LorraLia.Shared.Modularity;

public static class AuraEvaluatorPropertiesExtensions
{
    /// <summary>
    /// Fills in the default settings: an empty condition list where there is none, so ReplaceId and the linked
    /// id lists can run on it.
    /// </summary>
    public static AuraEvaluatorProperties WithDefaults(this AuraEvaluatorProperties properties)
    {
        properties.Conditions ??= Array.Empty<AuraStateDescriptor>();
        return properties;
    }

    /// <summary>
    /// A copy in which every condition naming previousId names newId; the given evaluator and its conditions stay
    /// as they are.
    /// </summary>
    public static AuraEvaluatorProperties WithReplacedId(this AuraEvaluatorProperties properties, string previousId, string newId)
    {
        var copy = properties with
        {
            Conditions = (properties.Conditions ?? Array.Empty<AuraStateDescriptor>()).Select(x => x with { }).ToArray()
        };
        copy.ReplaceId(previousId, newId);
        return copy;
    }
}
