/*
 * Shows how much of a timeout node's duration remains, as a percentage, and keeps that display
 * current. After the first render it subscribes to changes of the node's duration and active flag,
 * combined with a 30 ms timer, and asks for a re-render on each emission.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes
{
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
    public partial class TimeoutNodeDescription : BlazorReactiveComponent<TimeoutNode>
    {
        public double TimeLeftPercentage
        {
            get
            {
                var timeLeft = TimeLeft;
                // Example: 2 s left of an 8 s duration gives 25. Zero time left or a zero duration
                // returns 100, which also avoids dividing by zero.
                return timeLeft.TotalMilliseconds == 0 || DataContext.CurrentTimeoutDuration == TimeSpan.Zero
                    ? 100 
                    : timeLeft.TotalMilliseconds / DataContext.CurrentTimeoutDuration.TotalMilliseconds * 100;
            }
        }
        
        public TimeSpan TimeLeft
        {
            get
            {
                return DataContext.TimeLeft;
            }
        }

        protected override async Task OnAfterFirstRenderAsync()
        {
            await base.OnAfterFirstRenderAsync();

            var interval = Observable.Interval(TimeSpan.FromMilliseconds(30))
                .ToUnit();

            // CombineLatest emits only after both sources have emitted. StartWith gives the timer
            // an immediate value, so a property change can trigger a redraw before the first 30 ms
            // tick.
            DataContext.WhenAnyProperty(x => x.TimeoutDuration, x => x.IsActive)
                .ToUnit()
                .CombineLatest(interval.StartWith(Unit.Default), (_, _) => Unit.Default)
                .SubscribeAsync(_ => InvokeAsync(StateHasChanged))
                .AddTo(Anchors);
        }
    }
}
