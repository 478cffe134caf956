using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LorraLia.FileNexus.Services;
using TordaLor.Modularity;
using Xunit;

namespace LorraLia.Tests.FileNexus
{
    public sealed class LocalFileStorageTests : IDisposable
    {
        private readonly DirectoryInfo dataDirectory = Directory.CreateTempSubdirectory("filenexus-");

        public void Dispose()
        {
            dataDirectory.Delete(recursive: true);
        }

        private static BinaryResourceRef CreateResource(string text, string hash = null)
        {
            var data = Encoding.UTF8.GetBytes(text);
            hash ??= Convert.ToHexStringLower(SHA256.HashData(data));
            return new BinaryResourceRef(new Uri($"file:///{hash}"), data);
        }

        [Fact]
        public async Task SavedResourceIsStoredUnderItsHashAndLoadsBack()
        {
            var storage = LocalFileStorage.ForDataFolder(dataDirectory);
            var resource = CreateResource("aura icon");

            var uri = await storage.Save(resource);
            var loaded = await storage.Load(uri);
            await using var handle = await storage.OpenRead(uri);
            using var reader = new StreamReader(handle.Content);

            Assert.True(storage.IsSupported(uri));
            Assert.Equal(resource.Id.AbsolutePath.TrimStart('/'), Assert.Single(storage.StorageDirectory.GetFiles()).Name);
            Assert.Equal(resource.Value, loaded.Value);
            Assert.Equal("aura icon", await reader.ReadToEndAsync());
        }

        [Fact]
        public async Task StreamedWriteIsReadBackAndCopiedToAnAppFolder()
        {
            var storage = LocalFileStorage.ForDataFolder(dataDirectory);
            var resource = CreateResource("streamed");
            var appDirectory = new DirectoryInfo(Path.Combine(dataDirectory.FullName, "app"));

            await storage.OpenWrite(new MemoryStream(resource.Value), new BinaryResourceRef(resource.Id));
            await storage.Copy(resource.Id, appDirectory);

            Assert.Equal("streamed", await File.ReadAllTextAsync(appDirectory.GetFiles().Single().FullName));
        }

        [Fact]
        public async Task ContentNotMatchingItsHashIsRefused()
        {
            var storage = LocalFileStorage.ForDataFolder(dataDirectory);
            var resource = CreateResource("tampered", hash: new string('0', 64));

            await Assert.ThrowsAsync<ApplicationException>(() => storage.Save(resource));
            Assert.Empty(storage.StorageDirectory.GetFiles());
        }

        [Fact]
        public async Task ReadingAResourceThatWasNeverSavedThrows()
        {
            var storage = LocalFileStorage.ForDataFolder(dataDirectory);

            await Assert.ThrowsAsync<FileNotFoundException>(() => storage.OpenRead(CreateResource("never saved").Id));
        }
    }
}
