using System.Reactive.Disposables;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Xunit;

namespace LorraLia.Tests.Shared
{
    public class AuraTriggerTests
    {
        [Theory]
        [InlineData(true, false, false, true)]
        [InlineData(true, true, false, false)]
        [InlineData(false, true, false, true)]
        [InlineData(true, false, true, false)]
        [InlineData(false, true, true, false)]
        public void TriggerIsActiveAppliesInversionAndDisable(bool source, bool inverted, bool disabled, bool expected)
        {
            using var trigger = new TestTrigger { IsInverted = inverted };
            using var disable = disabled ? trigger.Disable("test") : Disposable.Empty;

            trigger.Push(source);

            Wait.Until(() => trigger.IsActive == expected, $"IsActive {expected}");
        }

        [Theory]
        [InlineData(AuraEvaluatorConditionType.AllActive, true, true, true)]
        [InlineData(AuraEvaluatorConditionType.AllActive, true, false, false)]
        [InlineData(AuraEvaluatorConditionType.AnyActive, false, true, true)]
        [InlineData(AuraEvaluatorConditionType.AnyActive, false, false, false)]
        [InlineData(AuraEvaluatorConditionType.AllInactive, false, false, true)]
        [InlineData(AuraEvaluatorConditionType.AllInactive, true, false, false)]
        public void ComplexTriggerIsActiveFollowsChildrenByCondition(AuraEvaluatorConditionType condition, bool first, bool second, bool expected)
        {
            using var firstChild = new TestTrigger();
            using var secondChild = new TestTrigger();
            firstChild.Push(first);
            secondChild.Push(second);
            Wait.Until(() => firstChild.IsActive == first && secondChild.IsActive == second, "children state");

            using var trigger = new ComplexAuraTrigger { ConditionType = condition };
            trigger.Add(firstChild);
            trigger.Add(secondChild);

            Wait.Until(() => trigger.IsActive == expected, $"IsActive {expected}");
        }
    }
}
