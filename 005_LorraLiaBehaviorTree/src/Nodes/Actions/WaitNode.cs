/*
 * A behavior tree action that reports Running until a randomly drawn duration has passed, then
 * reports Success. The first tick draws a duration from WaitDuration and records a UTC start time.
 * Later ticks compare the elapsed time with that duration, and success clears both values so that
 * the next tick begins a new wait. VisitLoad and VisitSave move WaitDuration to and from the
 * stored Timeout period.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [AuraEntity(Name = "Wait", Category = "Behavior Tree")]
    public partial class WaitNode : ActionNode<WaitNodeProperties>
    {
        [AuraProperty]
        public RandomTimeSpan WaitDuration { get; set; } = 
            RandomTimeSpan.FromSeconds(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

        /// <summary>
        /// The duration drawn for the wait in progress; zero when no wait is running.
        /// </summary>
        public TimeSpan CurrentWaitDuration { get; private set; }

        /// <summary>
        /// UTC time, in ticks, at which the current wait began; null means no wait is in progress.
        /// </summary>
        public TimeSpan? StartTimestamp { get; private set; }

        /// <summary>
        /// Returns the time elapsed since StartTimestamp, or zero before a wait starts; for
        /// example, a start at 10.0 s and a call at 10.6 s gives 600 ms.
        /// </summary>
        public TimeSpan GetWaitTimeLeft()
        {
            return !StartTimestamp.HasValue ? TimeSpan.Zero : TimeSpan.FromTicks(DateTimeOffset.UtcNow.Ticks) - StartTimestamp.Value;
        }
        
        protected override void VisitLoad(WaitNodeProperties source)
        {
            base.VisitLoad(source);

            // Replaces the default one-second wait with the stored period, where one is stored.
            if (source.Timeout != null)
            {
                WaitDuration = source.Timeout.ToRandomTimeSpan();
            }
        }

        protected override void VisitSave(WaitNodeProperties target)
        {
            base.VisitSave(target);

            // Always writes the period, so a later load restores the same WaitDuration.
            target.Timeout = WaitDuration.ToProperties();
        }

        protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
        {
            if (!StartTimestamp.HasValue)
            {
                CurrentWaitDuration = WaitDuration.GenerateRandomValue();
                StartTimestamp = TimeSpan.FromTicks(DateTimeOffset.UtcNow.Ticks);
                Log.Debug($"Start waiting {CurrentWaitDuration.TotalMilliseconds:F0}ms");
            }
            
            Log.Debug($"Wait time left: {GetWaitTimeLeft().TotalMilliseconds:F0}ms");
            // Elapsed time must strictly exceed the drawn duration: with 1000 ms drawn, a tick at
            // 600 ms returns Running, a tick at exactly 1000 ms still returns Running, and a tick
            // at 1001 ms returns Success.
            if (GetWaitTimeLeft() > CurrentWaitDuration)
            {
                // Clearing both values lets the next tick draw a fresh duration and start over.
                StartTimestamp = null;
                CurrentWaitDuration = TimeSpan.Zero;
                Log.Debug("Wait completed");
                return Task.FromResult(NodeStatus.Success);
            }

            return Task.FromResult(NodeStatus.Running);
        }
    }
}
