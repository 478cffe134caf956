/*
 * Declares an aura action with a linked-aura evaluator, a read-only active flag and a settable
 * timeout span.
 */
using System;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Actions.WaitForAura;

public interface IWaitForAuraAction : IAuraAction
{
    public IAuraListStateEvaluator LinkedAuras { get; } 

    public bool IsActive { get; }
    
    public TimeSpan Timeout { get; set; }
}
