using System.Reactive.Linq;
using LorraLia.Shared.Bindings;
using Xunit;

namespace LorraLia.Tests.Shared
{
    public class AuraObjectTests
    {
        [Fact]
        public void PropertiesRoundTripThroughVisitSaveAndVisitLoad()
        {
            using var source = new TestAuraObject();
            source.Properties = new TestAuraProperties { Id = "aura", Label = "loaded" };

            var saved = source.Properties;

            Assert.Equal("aura", saved.Id);
            Assert.Equal("loaded", saved.Label);
        }

        [Fact]
        public void LoadingPropertiesOfAnotherIdThrowsAndKeepsTheFirstId()
        {
            using var model = new TestAuraObject();
            model.Properties = new TestAuraProperties { Id = "first" };

            Assert.Throws<InvalidOperationException>(() => model.Properties = new TestAuraProperties { Id = "second" });
            model.Properties = new TestAuraProperties { Label = "no id" };

            Assert.Equal("first", model.Id);
            Assert.Equal("no id", model.Label);
        }

        [Fact]
        public void ChangeOfAuraPropertyIsReportedForSaving()
        {
            using var model = new TestAuraObject();
            var changes = new List<string>();
            using var subscription = model.PropertiesChanges.Subscribe(x => { lock (changes) changes.Add(x); });

            model.Value = 5;

            Wait.Until(() => { lock (changes) return changes.Contains(nameof(TestAuraObject.Value)); }, "Value change reported");
        }

        [Fact]
        public void BindingCopiesSourcePropertyIntoTarget()
        {
            using var source = new TestAuraObject { Value = 1 };
            source.Properties = new TestAuraProperties { Id = "source" };
            using var target = new TestAuraObject();
            target.Properties = new TestAuraProperties { Id = "target" };
            target.Context = TestContextProxy.Create(source);

            var binding = target.AddOrUpdateBinding(new AuraBindingProperties { SourceId = "source", SourcePropertyPath = "Value", TargetPropertyPath = "Value" });
            Wait.Until(() => target.Value == 1, "initial value copied");

            source.Value = 42;
            Wait.Until(() => target.Value == 42, "changed value copied");

            Assert.Same(source, binding.SourceValueProvider.ResolvedSource);
            Assert.Single(target.Properties.Bindings);
        }
    }
}
