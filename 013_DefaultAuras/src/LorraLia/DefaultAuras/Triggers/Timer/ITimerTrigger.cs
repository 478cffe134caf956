/*
 * Timer trigger contract with settable activation and deactivation periods, plus read-only
 * nullable timestamps for activation and deactivation.
 */
using System;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.Timer;

public interface ITimerTrigger : IAuraTrigger
{
    DateTime? TimerActivationTimestamp { get; }
    DateTime? TimerDeactivationTimestamp { get; }
    TimeSpan TimerDeactivationPeriod { get; set; }
    TimeSpan TimerActivationPeriod { get; set; }
}
