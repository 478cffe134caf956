/*
 * Declares a delay action whose wait length comes from a random-period selector.
 */
using LorraLia.Shared.Actions;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Actions.Delay;

public interface IDelayAction : IAuraAction
{
    IRandomPeriodSelector DelaySelector { get; }
}
