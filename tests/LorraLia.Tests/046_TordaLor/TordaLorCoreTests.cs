using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using KellermanSoftware.CompareNetObjects;
using TordaLor;
using TordaLor.DynamicData.Operators.Internal;
using TordaLor.Modularity;
using TordaLor.Prism;
using Unity;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Xunit;

namespace LorraLia.Tests.TordaLor
{
    internal sealed class FixedClock : IClock
    {
        public FixedClock(DateTime utcNow) => UtcNow = utcNow;

        public DateTime UtcNow { get; }

        public DateTime Now => UtcNow.ToLocalTime();

        public long Ticks => 0;

        public long Frequency => 1;

        public TimeSpan Elapsed => TimeSpan.Zero;
    }

    public class ComparisonServiceTests
    {
        public sealed class Sample
        {
            public double Value { get; set; }

            [ComparisonIgnore]
            public string Ignored { get; set; }
        }

        private static readonly IComparisonService Service = new ComparisonService(null);

        [Theory]
        [InlineData(1.0, 1.005, "a", "b", true)]
        [InlineData(1.0, 1.02, "a", "a", false)]
        public void DoublesWithinPrecisionAndIgnoredMembersCompareEqual(double first, double second, string firstIgnored, string secondIgnored, bool expected)
        {
            var result = Service.Compare(new Sample { Value = first, Ignored = firstIgnored }, new Sample { Value = second, Ignored = secondIgnored });

            Assert.Equal(expected, result.AreEqual);
        }

        [Fact]
        public void CustomConfigurationAppliesToOneCallOnly()
        {
            var first = new Sample { Value = 1.0 };
            var second = new Sample { Value = 1.005 };

            var strict = Service.Compare(first, second, config => config.DoublePrecision = 0);
            var lenient = Service.Compare(first, second);

            Assert.False(strict.AreEqual);
            Assert.True(lenient.AreEqual);
        }
    }

    public class UniqueIdGeneratorTests
    {
        private static readonly DateTime Now = new(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc);

        public static TheoryData<Func<IClock, IUniqueIdGenerator>> Generators => new()
        {
            clock => new UniqueIdGenerator(clock),
            clock => new ShortUniqueIdGenerator(clock),
        };

        [Theory]
        [MemberData(nameof(Generators))]
        public void IdsAreTimestampedUnlessAskedOtherwise(Func<IClock, IUniqueIdGenerator> create)
        {
            var generator = create(new FixedClock(Now));

            var timestamped = generator.Next("item-");
            var plain = generator.NextWithTimestamp(false);

            Assert.StartsWith("item-20240305070809", timestamped);
            Assert.Equal("item-".Length + 14 + 12, timestamped.Length);
            Assert.Equal(12, plain.Length);
            Assert.All(plain, x => Assert.True(char.IsLetterOrDigit(x)));
            Assert.NotEqual(plain, generator.NextWithTimestamp(false));
        }
    }

    public class MergeManyOperatorTests
    {
        public sealed record Node(string Id, string ParentId);

        [Fact]
        public void ParentsAndTheirChildrenAreMergedIntoOneCache()
        {
            var parents = new SourceCache<Node, string>(x => x.Id);
            var children = new SourceCache<Node, string>(x => x.Id);
            using var merged = new MergeManyOperator()
                .MergeMany(parents.Connect(), parent => children.Connect().Filter(x => x.ParentId == parent.Id), x => x.Id)
                .AsObservableCache();

            parents.AddOrUpdate(new Node("p", null));
            children.AddOrUpdate(new Node("c1", "p"));
            children.AddOrUpdate(new Node("c2", "p"));
            children.AddOrUpdate(new Node("other", "x"));
            children.Remove("c2");

            Assert.Equal(new[] { "c1", "p" }, merged.Keys.OrderBy(x => x).ToArray());
        }
    }

    public class FolderCleanerServiceTests : IDisposable
    {
        private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("tordalor-cleaner-");

        public void Dispose() => folder.Delete(true);

        private FileInfo CreateFile(string name, DateTime lastWriteUtc)
        {
            var file = new FileInfo(Path.Combine(folder.FullName, name));
            File.WriteAllText(file.FullName, name);
            file.LastWriteTimeUtc = lastWriteUtc;
            return file;
        }

        [Fact]
        public void OnlyExpiredFilesAreDeleted()
        {
            var now = DateTime.UtcNow;
            var expired = CreateFile("old.dds", now.AddDays(-3));
            var fresh = CreateFile("new.dds", now.AddHours(-1));
            var otherKind = CreateFile("old.txt", now.AddDays(-3));

            using var service = new FolderCleanerService(new FixedClock(now));
            using var registration = service.AddDirectory(folder);
            service.FileTimeToLive = TimeSpan.FromDays(1);
            service.CleanupTimeout = TimeSpan.FromMilliseconds(50);

            var deadline = DateTime.UtcNow.AddSeconds(10);
            while ((File.Exists(expired.FullName) || File.Exists(otherKind.FullName)) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }

            Assert.False(File.Exists(expired.FullName));
            Assert.True(File.Exists(fresh.FullName));
            Assert.False(File.Exists(otherKind.FullName));
        }
    }

    public class DirectoryMirrorTests : IDisposable
    {
        private readonly DirectoryInfo source = Directory.CreateTempSubdirectory("tordalor-mirror-src-");
        private readonly DirectoryInfo output = Directory.CreateTempSubdirectory("tordalor-mirror-dst-");

        public void Dispose()
        {
            source.Delete(true);
            output.Delete(true);
        }

        [Fact]
        public void UnchangedFilesAreNotCopiedAgain()
        {
            Directory.CreateDirectory(Path.Combine(source.FullName, "sub"));
            File.WriteAllText(Path.Combine(source.FullName, "sub", "a.txt"), "first");

            var firstRun = source.TryCreateDiagnosticsDump(output);
            var secondRun = source.TryCreateDiagnosticsDump(output);
            File.WriteAllText(Path.Combine(source.FullName, "sub", "a.txt"), "second");
            var thirdRun = source.TryCreateDiagnosticsDump(output);

            Assert.True(firstRun);
            Assert.False(secondRun);
            Assert.True(thirdRun);
            Assert.Equal("second", File.ReadAllText(Path.Combine(output.FullName, "sub", "a.txt")));
        }
    }

    public class CommonRegistrationsTests
    {
        public sealed class Widget
        {
            public Widget(string name, IClock clock)
            {
                Name = name;
                Clock = clock;
            }

            public string Name { get; }

            public IClock Clock { get; }
        }

        [Fact]
        public void FactoriesPassTheirArgumentsAndTheContainerSuppliesTheRest()
        {
            using var container = new UnityContainer().AddNewExtension<CommonRegistrations>();

            var widget = container.Resolve<IFactory<Widget, string>>().Create("gear");

            Assert.Equal("gear", widget.Name);
            Assert.NotNull(widget.Clock);
            Assert.True(container.Resolve<IComparisonService>().Compare(new[] { 1 }, new[] { 1 }).AreEqual);
        }
    }

    public class JsonConfigSerializerTests
    {
        public sealed record SampleConfig : IPoeEyeConfigVersioned
        {
            public int Version { get; set; } = 3;

            public string Name { get; set; }
        }

        [Fact]
        public void UntypedDeserializeRestoresTheSerializedType()
        {
            var serializer = new JsonConfigSerializer(null);

            var restored = serializer.Deserialize(serializer.Serialize(new SampleConfig { Name = "a" }));

            Assert.Equal(new SampleConfig { Name = "a" }, Assert.IsType<SampleConfig>(restored));
            Assert.Equal(3, ((IHasVersion) restored).Version);
        }
    }
}
