using System.Linq;
using System.Runtime.Loader;
using LorraLia.Web.Repl;
using LorraLia.Web.Repl.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using Xunit;

namespace LorraLia.Tests.WebRepl
{
    public class ReplProjectTests
    {
        [Fact]
        public async Task CompilesRazorComponentIntoComponentClass()
        {
            using var project = new ReplProject();
            project.AddTypes(typeof(object), typeof(ComponentBase), typeof(Enumerable));
            project.AddOrUpdate("Counter.razor", "<h1>@Count</h1>\n@code {\n    public int Count { get; set; } = 3;\n}\n");

            var result = await project.Compile();

            Assert.DoesNotContain(result.Diagnostics, x => x.Severity == DiagnosticSeverity.Error);
            var assembly = new AssemblyLoadContext(null, isCollectible: true).LoadFromStream(new MemoryStream(result.AssemblyBytes));
            var counter = assembly.GetType(ReplProject.DefaultRootNamespace + ".Counter");
            Assert.NotNull(counter);
            Assert.True(typeof(ComponentBase).IsAssignableFrom(counter));
        }

        [Fact]
        public async Task ReportsSyntaxErrorWithItsLine()
        {
            using var project = new ReplProject();
            project.AddTypes(typeof(object));
            project.AddCsharpFile("public class A\n{\n    public int B() => 1\n}\n", "A.cs");

            var result = await project.Compile();

            Assert.Null(result.AssemblyBytes);
            var error = Assert.Single(result.Diagnostics, x => x.Code == "CS1002");
            Assert.Equal(3, error.Line);
        }

        [Fact]
        public async Task EditedFileGetsTheReferencesOfItsNewUsings()
        {
            using var project = new ReplProject { ReferenceFromCode = true };
            project.AddTypes(typeof(object));
            project.AddCsharpFile("public class A\n{\n}\n", "A.cs");
            Assert.NotNull((await project.Compile()).AssemblyBytes);

            project.AddOrUpdate("A.cs", "using Unity;\npublic class A\n{\n    public IUnityContainer Container;\n}\n");
            var result = await project.Compile();

            Assert.DoesNotContain(result.Diagnostics, x => x.Severity == DiagnosticSeverity.Error);
            Assert.NotNull(result.AssemblyBytes);
        }

        [Fact]
        public void DynamicFunctionCompilesExpressionIntoDelegate()
        {
            using var function = new CsharpDynamicFunction<int, int>("x");
            function.Project.AddTypes(typeof(object));
            function.SourceCode = "x * 2 + 1";

            Assert.Equal(43, function.Delegate(21));
        }
    }
}
