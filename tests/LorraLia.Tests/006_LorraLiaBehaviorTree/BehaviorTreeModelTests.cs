using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Macro;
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
    }
}
