using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.Repl;
using LorraLia.Scripting.Editor.Services;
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
        using var trigger = CreateTrigger(container);
        var changed = trigger.PropertiesChanges.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();

        var html = await EditorScreen.ChangeAsync(container, trigger, "SourceCode", "return false;");

        Assert.Equal("return false;", Assert.Single(((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.Files).Content);
        await changed; // the edit is a change of the trigger, so its aura is saved
        Assert.Contains("return false;", html);
        Assert.Contains(">Script.csx</option>", html);
    }

    [Fact]
    public async Task TheScriptTriggerEditorAddsAPackageToTheSavedProject()
    {
        using var container = StartContainer.Create();
        using var trigger = CreateTrigger(container);
        var changed = trigger.PropertiesChanges.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();

        var html = await EditorScreen.ChangeAsync(container, trigger, "AddPackage", "Newtonsoft.Json 13.0.3");

        await changed; // the new package is a change of the trigger, so its aura is saved

        Assert.Equal(new CsharpPackageReference("Newtonsoft.Json", "13.0.3"), Assert.Single(((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.PackageReferences));
        Assert.Contains("Newtonsoft.Json 13.0.3", html);
    }

    [Fact]
    public async Task TheSynchronizerWritesTheScriptToItsFolderAndLoadsAChangedFileBack()
    {
        var folder = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));
        using var container = StartContainer.Create();
        using var trigger = (ICsharpScriptTrigger)CreateTrigger(container);
        using var synchronizer = container.Resolve<AuraScriptSynchronizer>();
        try
        {
            synchronizer.Script = trigger.Script;
            synchronizer.FolderPath = folder;
            synchronizer.IsEnabled = true;
            var file = Path.Combine(folder, "Script.csx");
            Assert.Equal("return true;", File.ReadAllText(file));

            File.WriteAllText(file, "return false;");
            var stopwatch = Stopwatch.StartNew();
            while (trigger.Script.SourceCode.ToString() != "return false;" && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
            {
                await Task.Delay(50);
            }

            Assert.Equal("return false;", Assert.Single(((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.Files).Content);
            Assert.Empty(synchronizer.ErrorProvider.Errors.Items);
        }
        finally
        {
            synchronizer.IsEnabled = false;
            Directory.Delete(folder, true);
        }
    }

    private static IAuraTrigger CreateTrigger(IUnityContainer container)
    {
        return container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new CsharpScriptTriggerProperties
        {
            ProjectProperties = new EyeProjectProperties { Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = "return true;" } } },
        });
    }
}
