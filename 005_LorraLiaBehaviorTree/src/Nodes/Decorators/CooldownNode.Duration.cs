/*
 * Gives the cooldown decorator a duration that defaults to a constant 60 seconds. It reports the
 * time left from a start timestamp measured on the Environment.TickCount64 clock.
 */
using System;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators
{
    [AuraEntity(Name = "Cooldown", Category = "Behavior Tree")]
    public sealed partial class CooldownNode : DecoratorNode<CooldownNodeProperties>
    {
        [AuraProperty]
        public RandomTimeSpan CooldownDuration { get; set; } = RandomTimeSpan.Constant(TimeSpan.FromSeconds(60));

        public TimeSpan CurrentCooldownDuration { get; private set; }

        public TimeSpan? StartTimestamp { get; private set; }

        public TimeSpan GetCooldownTimeLeft()
        {
            // With no start recorded, no cooldown is running, so zero is returned.
            if (StartTimestamp == null)
            {
                return default;
            }

            // Time left is start plus duration minus now. For example, a start of 10 s, a duration
            // of 60 s and a current time of 25 s give 45 s. The result turns negative once the
            // cooldown has passed.
            return (StartTimestamp.Value + CurrentCooldownDuration) - TimeSpan.FromMilliseconds(Environment.TickCount64);
        }
    }
}
