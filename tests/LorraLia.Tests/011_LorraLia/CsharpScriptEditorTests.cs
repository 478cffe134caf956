using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras;

public class CsharpScriptEditorTests
{
    [Fact]
    public async Task TheScriptTriggerEditorChangesTheSavedScript()
    {
        using var container = StartContainer.Create();
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new CsharpScriptTriggerProperties
        {
            ProjectProperties = new EyeProjectProperties { Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = "return true;" } } },
        });

        var html = await EditorScreen.ChangeAsync(container, trigger, "SourceCode", "return false;");

        Assert.Equal("return false;", Assert.Single(((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.Files).Content);
        Assert.Contains("return false;", html);
    }
}
