using System;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.Zenvato.Nodes;

/// <summary>
/// Settings shared by the nodes that send input: the key and which of its down/up events are sent, how long it is
/// held, and the counters (names of variables) that are increased after a success or a failure.
/// </summary>
public abstract record SendInputNodeProperties : BTActionNodePropertiesBase
{
    public string Key { get; set; }

    public bool ButtonStateDown { get; set; } = true;

    public bool ButtonStateUp { get; set; } = true;

    public TimeSpan PressDuration { get; set; }

    public bool EmulateHumanInput { get; set; }

    public TimeSpan EventPublishDelay { get; set; }

    public bool UseBackgroundInput { get; set; }

    public bool NoInputWhenGameIsInBackground { get; set; }

    public string CounterSuccessOnSuccess { get; set; }

    public string CounterSuccessOnFailure { get; set; }

    public string CounterFailureOnSuccess { get; set; }

    public string CounterFailureOnFailure { get; set; }
}
