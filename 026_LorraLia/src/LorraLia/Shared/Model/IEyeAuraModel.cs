/*
 * Adds an IsInitialized flag to the aura context contract.
 */
using LorraLia.Shared.Scripting;

namespace LorraLia.Shared.Model;

public interface IEyeAuraModel : IAuraContext
{
    bool IsInitialized { get; }
}
