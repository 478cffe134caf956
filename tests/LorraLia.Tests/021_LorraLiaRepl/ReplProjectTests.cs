using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using Xunit;

namespace LorraLia.Tests.Repl
{
    public class ReplProjectTests
    {
        [Fact]
        public async Task CompilesFilesIntoAssembly()
        {
            using var project = new ReplProject("Test");
            project.AddAssemblies(typeof(object).Assembly, Assembly.Load("System.Runtime"));
            project.AddOrUpdate("A.cs", "public class A { public int B() => 1; }");
            project.AddOrUpdate("C.cs", "public class C { public int D() => new A().B() + 1; }");

            var result = await project.Compile();

            Assert.DoesNotContain(result.Diagnostics, x => x.Severity == DiagnosticSeverity.Error);
            var assembly = new AssemblyLoadContext(null, isCollectible: true).LoadFromStream(new MemoryStream(result.AssemblyBytes));
            Assert.Contains(assembly.GetTypes(), x => x.Name == "C");
        }
    }
}
