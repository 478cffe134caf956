using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Macro;
using Newtonsoft.Json;
using Xunit;

namespace LorraLia.Tests.BehaviorTree
{
    public class BehaviorTreeModelTests
    {
        [Fact]
        public void ReturnNodeSettingsDifferingOnlyInStatusAreNotEqual()
        {
            var success = new MacroReturnNodeProperties { Name = "return" };
            var failure = success with { Status = NodeStatus.Failure };

            Assert.Equal(NodeStatus.Success, success.Status);
            Assert.NotEqual(success, failure);
            Assert.Equal(success, success with { });
        }

        [Theory]
        [InlineData(BTDisplayMode.Tree, "\"TreeView\"")]
        [InlineData(BTKind.Macro, "\"Macro\"")]
        [InlineData(BTExecutionMode.MultipleTimes, "\"MultipleTimes\"")]
        public void ModesAreSavedAsTheirStoredNames(object value, string json)
        {
            Assert.Equal(json, JsonConvert.SerializeObject(value));
            Assert.Equal(value, JsonConvert.DeserializeObject(json, value.GetType()));
        }
    }
}
