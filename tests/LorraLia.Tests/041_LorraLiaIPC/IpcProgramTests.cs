using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.IPC;
using LorraLia.IPC.Services;
using LorraLia.Tests.UI;
using LorraLia.UI.Sharing.Services;
using LorraLia.UI.Sharing.ViewModels;
using Unity;
using Xunit;

namespace LorraLia.Tests.LorraLiaIPC
{
    public class IpcProgramTests
    {
        [Fact]
        public async Task HandsTheMethodOverThePipeToItsHandler()
        {
            var pipeName = "lorralia-ipc-test-" + Guid.NewGuid().ToString("N");
            var received = new TaskCompletionSource<IpcArguments>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            using var service = new IpcServiceHandler();
            service.AddHandler(nameof(IpcMethod.ImportFromUrl), received.SetResult);
            _ = service.ListenAsync(pipeName, cancellation.Token);

            var exitCode = await Task.Run(() => Program.Main(new[] { "--pipe", pipeName, "--method", "ImportFromUrl", "--silent", "lorralia://import/1" }));
            var arguments = await received.Task.WaitAsync(cancellation.Token);
            cancellation.Cancel();

            Assert.Equal(0, exitCode);
            Assert.Equal("ImportFromUrl", arguments.Method);
            Assert.True(arguments.IsSilent);
            Assert.Contains("lorralia://import/1", arguments.CommandLineArgs);
        }

        [Fact]
        public async Task TheProgramsListenerHandsOnALinkAfterARequestItCannotHandle()
        {
            using var container = StartContainer.Create();
            var listener = container.Resolve<ImportLinkListener>();
            var import = container.Resolve<IImportMessageBoxViewModel>();

            Assert.Equal(0, await Task.Run(() => Program.Main(new[] { "--pipe", listener.PipeName, "--method", "Version" })));
            Assert.Equal(0, await Task.Run(() => Program.Main(new[] { "--pipe", listener.PipeName, "--method", "ImportFromUrl", "http://localhost/share/x" })));
            for (var i = 0; i < 100 && import.Content == null; i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal("http://localhost/share/x", import.Content);
            Assert.False(listener.Listening.IsCompleted);
        }

        [Fact]
        public void ReportsAPipeNothingListensOn()
        {
            Assert.Equal(1, Program.Main(new[] { "--pipe", "lorralia-ipc-test-" + Guid.NewGuid().ToString("N"), "--method", "Version" }));
        }

        [Theory]
        [InlineData(0, "--method", "Version")]
        [InlineData(1, "--method", "ImportFromUrl")]
        [InlineData(1, "--silent", "")]
        public void WithoutPipeHandlesOnlyVersionAndNeedsAMethod(int expectedExitCode, string option, string value)
        {
            Assert.Equal(expectedExitCode, Program.Main(new[] { option, value }));
        }
    }
}
