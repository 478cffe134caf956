using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Scaffolding;
using Xunit;

namespace LorraLia.Tests.BehaviorTreeEditor
{
    public class BehaviorTreeNodeRulesTests
    {
        [Fact]
        public async Task SequenceStopsAtTheFirstFailingChild()
        {
            var sequence = new SequenceNode();
            var first = Attach(sequence, new ScriptedNode(NodeStatus.Success));
            var failing = Attach(sequence, new ScriptedNode(NodeStatus.Failure));
            var last = Attach(sequence, new ScriptedNode(NodeStatus.Success));

            await sequence.Tick(CancellationToken.None);

            Assert.Equal(new[] { 1, 1, 0 }, new[] { first.Ticks, failing.Ticks, last.Ticks });
        }

        [Fact]
        public async Task SelectorStopsAtTheFirstSucceedingChild()
        {
            var selector = new SelectorNode();
            var failing = Attach(selector, new ScriptedNode(NodeStatus.Failure));
            var succeeding = Attach(selector, new ScriptedNode(NodeStatus.Success));
            var last = Attach(selector, new ScriptedNode(NodeStatus.Success));

            await selector.Tick(CancellationToken.None);

            Assert.Equal(new[] { 1, 1, 0 }, new[] { failing.Ticks, succeeding.Ticks, last.Ticks });
        }

        [Theory]
        [InlineData(5, 3, 3, NodeStatus.Failure)]
        [InlineData(1, 3, 2, NodeStatus.Success)]
        public async Task RetryTicksAFailingChildUpToMaxAttempts(int failuresBeforeSuccess, int maxAttempts, int expectedTicks, NodeStatus expectedStatus)
        {
            var retry = new RetryUntilSuccessfulNode { MaxAttempts = maxAttempts };
            var results = new List<NodeStatus>();
            for (var i = 0; i < failuresBeforeSuccess; i++)
            {
                results.Add(NodeStatus.Failure);
            }

            results.Add(NodeStatus.Success);
            var child = Attach(retry, new ScriptedNode(results.ToArray()));

            var status = await retry.Tick(CancellationToken.None);

            Assert.Equal(expectedStatus, status);
            Assert.Equal(expectedTicks, child.Ticks);
        }

        [Fact]
        public async Task TimeoutFailsAChildThatRunsPastTheDuration()
        {
            var timeout = new TimeoutNode { TimeoutDuration = RandomTimeSpan.Constant(TimeSpan.FromMilliseconds(50)) };
            Attach(timeout, new HangingNode());
            var watch = Stopwatch.StartNew();

            var status = await timeout.Tick(CancellationToken.None);

            Assert.Equal(NodeStatus.Failure, status);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), $"the timeout took {watch.Elapsed}");
        }

        [Fact]
        public async Task TimeoutPassesOnTheResultOfAChildThatEndsInTime()
        {
            var timeout = new TimeoutNode { TimeoutDuration = RandomTimeSpan.Constant(TimeSpan.FromSeconds(5)) };
            Attach(timeout, new ScriptedNode(NodeStatus.Success));

            Assert.Equal(NodeStatus.Success, await timeout.Tick(CancellationToken.None));
        }

        /// <summary>
        /// Gives the child an id, as the node factory does, and adds it to the parent's children.
        /// </summary>
        private static TNode Attach<TProperties, TNode>(NodeBase<TProperties> parent, TNode child)
            where TProperties : BTNodePropertiesBase, new()
            where TNode : NodeBase<FixedStatusNodeProperties>
        {
            child.Properties = new FixedStatusNodeProperties { Id = Guid.NewGuid().ToString() };
            parent.ChildrenSource.AddOrUpdate(child);
            return child;
        }

        /// <summary>
        /// Reports the given results in turn, the last one from then on, and counts its ticks.
        /// </summary>
        private sealed class ScriptedNode : ActionNode<FixedStatusNodeProperties>
        {
            private readonly Queue<NodeStatus> results;

            public ScriptedNode(params NodeStatus[] results)
            {
                this.results = new Queue<NodeStatus>(results);
            }

            public int Ticks { get; private set; }

            protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
            {
                Ticks++;
                return Task.FromResult(results.Count > 1 ? results.Dequeue() : results.Peek());
            }
        }

        /// <summary>
        /// Runs until its tick is cancelled.
        /// </summary>
        private sealed class HangingNode : ActionNode<FixedStatusNodeProperties>
        {
            protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
            {
                await Task.Delay(Timeout.Infinite, cancellationToken);
                return NodeStatus.Success;
            }
        }
    }
}
