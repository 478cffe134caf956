/*
 * Defines the root node of a behavior tree. It accepts one input and any number of outputs, and it
 * holds Aura-tagged settings with their defaults. It also exposes runtime state: ticking and
 * activity flags, the main and selected trees, a cache of trees keyed by string, and an editable
 * list of recently opened ids. The class contains only properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using DynamicData;
using TordaLor;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree
{
    [AuraEntity(Name = "Behavior Tree Root")]
    public sealed class BehaviorTreeRootNode : NodeBase<BTRootNodeProperties>, IBehaviorTreeRootNode
    {
        /// <summary>
        /// The root node allows one incoming link, while int.MaxValue leaves its outputs
        /// effectively unbounded.
        /// </summary>
        public override int MaxInputs => 1;

        public override int MaxOutputs => int.MaxValue;

        /// <summary>
        /// Tree ids are plain strings, the same key type the BehaviorTrees cache uses.
        /// </summary>
        [AuraProperty]
        public string MainTreeId { get; set; }

        [AuraProperty]
        public string SelectedTreeId { get; set; }

        [AuraProperty]
        public bool IsLoaded { get; set; } = true;

        /// <summary>
        /// The tick period defaults to a constant 100 ms.
        /// </summary>
        [AuraProperty]
        public RandomTimeSpan TickPeriod { get; set; } = RandomTimeSpan.Constant(TimeSpan.FromMilliseconds(100));

        [AuraProperty]
        public BTDisplayMode DisplayMode { get; set; } = BTDisplayMode.Base64;

        [AuraProperty]
        public BTKind TreeKind { get; set; } = BTKind.Sequence;

        /// <summary>
        /// By default, exceptions are rethrown rather than handled.
        /// </summary>
        [AuraProperty]
        public BTExceptionHandlingStrategy ExceptionHandlingStrategy { get; set; } = BTExceptionHandlingStrategy.ReThrow;

        [AuraProperty]
        public BTExecutionMode ExecutionMode { get; set; } = BTExecutionMode.ConstantTick;

        /// <summary>
        /// Triggers and the properties below carry no AuraProperty tag, unlike the settings above.
        /// </summary>
        public IComplexAuraTrigger Triggers { get; }

        public bool ShowBackground { get; set; } = true;

        public bool AutoArrange { get; set; } = false;

        public bool ArrangeAnimate { get; set; } = false;

        /// <summary>
        /// By default, the layout uses the JsnetworkX algorithm in column direction, without
        /// animation or automatic arranging.
        /// </summary>
        public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; } = ReteArrangeAlgorithm.JsnetworkX;

        public AnnotatedBoolean EnableTicking { get; set; }

        public ReteArrangeDirection ArrangeDirection { get; set; } = ReteArrangeDirection.Column;

        public AnnotatedBoolean IsTicking { get; }

        public AnnotatedBoolean IsActive { get; }

        public AnnotatedBoolean IsEnablingConditionMet { get; }

        public bool IsPaused { get; }

        public bool MainTreeHasNodes { get; }

        public IBehaviorTreeNode MainTree { get; }

        public IBehaviorTreeNode SelectedTree { get; }

        /// <summary>
        /// This is a read-only DynamicData cache of trees keyed by string.
        /// </summary>
        public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }

        /// <summary>
        /// This is a DynamicData source list, so callers can add or remove ids, unlike the
        /// read-only cache above.
        /// </summary>
        public ISourceList<string> RecentlyOpenedBehaviorTreeIds { get; }

        public IAuraListStateEvaluator EnablingCondition { get; }

        public IAuraListStateEvaluator LinkedAuras { get; }
    }
}
