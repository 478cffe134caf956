using System.Diagnostics;
using System.Linq;
using LorraLia.Memory;
using Xunit;

namespace LorraLia.Tests.MemoryWindows
{
    public class LocalProcessTests
    {
        [Fact]
        public void ByProcessIdSelectsTheNamedModuleIgnoringCase()
        {
            var current = Process.GetCurrentProcess();
            var module = current.Modules.Cast<ProcessModule>().Last();

            using var process = LocalProcess.ByProcessId(current.Id, module.ModuleName.ToUpperInvariant());
            using var unknown = LocalProcess.ByProcessId(current.Id, "no-such-module.dll");

            Assert.True(process.IsValid);
            Assert.Equal(current.Modules.Cast<ProcessModule>().First(x => string.Equals(x.ModuleName, module.ModuleName, System.StringComparison.OrdinalIgnoreCase)).BaseAddress.ToInt64(), process.BaseAddress);
            Assert.False(unknown.IsValid);
        }
    }
}
