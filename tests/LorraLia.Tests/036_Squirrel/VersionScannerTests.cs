using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using TordaLor.Squirrel.Core;
using Xunit;

namespace LorraLia.Tests.Squirrel
{
    public class VersionScannerTests : IDisposable
    {
        private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("squirrel-scan");

        public void Dispose()
        {
            folder.Delete(true);
        }

        /// <summary>
        /// Writes an assembly carrying [assembly: AssemblyMetadata("SquirrelAwareVersion", version)].
        /// </summary>
        private string WriteAssembly(string fileName, string version)
        {
            var path = Path.Combine(folder.FullName, fileName);
            using var assembly = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition(Path.GetFileNameWithoutExtension(fileName), new Version(1, 0)), fileName, ModuleKind.Console);
            var module = assembly.MainModule;
            var constructor = module.ImportReference(typeof(AssemblyMetadataAttribute).GetConstructor(new[] { typeof(string), typeof(string) }));
            var attribute = new CustomAttribute(constructor);
            attribute.ConstructorArguments.Add(new CustomAttributeArgument(module.TypeSystem.String, "SquirrelAwareVersion"));
            attribute.ConstructorArguments.Add(new CustomAttributeArgument(module.TypeSystem.String, version));
            assembly.CustomAttributes.Add(attribute);
            assembly.Write(path);
            return path;
        }

        [Fact]
        public void FindAssembliesBelowVersionKeepsExecutablesAtOrAboveTheMinimum()
        {
            WriteAssembly("old.exe", "1");
            var current = WriteAssembly("current.exe", "2");
            var newer = WriteAssembly("newer.EXE", "3");
            WriteAssembly("library.dll", "5");

            var found = AssemblyVersionReader.FindAssembliesBelowVersion(folder.FullName, 2);

            Assert.Equal(new[] { current, newer }.OrderBy(x => x), found.OrderBy(x => x));
        }

        [Fact]
        public void VersionReadersReadTheMetadataVersionAndNullForMissingFiles()
        {
            var path = WriteAssembly("app.exe", "4");

            Assert.Equal(4, AssemblyVersionReader.GetAssemblyVersion(path));
            Assert.Equal(4, SquirrelVersionFinder.GetFileVersion(path));
            Assert.Null(AssemblyVersionReader.GetAssemblyVersion(Path.Combine(folder.FullName, "missing.exe")));
        }
    }
}
