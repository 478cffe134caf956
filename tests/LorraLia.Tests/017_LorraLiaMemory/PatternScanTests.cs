using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorraLia.Memory;
using LorraLia.Memory.Scaffolding;
using TordaLor.Scaffolding;
using Xunit;

namespace LorraLia.Tests.Memory
{
    public class PatternScanTests
    {
        private static readonly byte[] Region = BuildRegion();

        private static byte[] BuildRegion()
        {
            // 64 bytes of 0xCC with an instruction-like sequence at 20 and a name at 40.
            var region = Enumerable.Repeat((byte)0xCC, 64).ToArray();
            new byte[] { 0x48, 0x8B, 0x05, 0x10, 0x20, 0x30, 0x40 }.CopyTo(region, 20);
            Encoding.ASCII.GetBytes("Player").CopyTo(region, 40);
            return region;
        }

        private static MemoryAccessor NewMemory() => MemoryAccessor.FromByteArray(typeof(PatternScanTests).PrepareLogger(), Region);

        [Fact]
        public void FindOffsetsLocatesByteStringAndTemplatePatternsAndLeavesOutMissingOnes()
        {
            using var memory = NewMemory();
            var exact = BytePattern.FromPattern(new byte[] { 0x48, 0x8B, 0x05 });
            var template = BytePattern.FromTemplate("8B05??????40");
            var text = new StringPattern("Player");
            var missing = BytePattern.FromPattern(new byte[] { 0x48, 0x8B, 0x06 });

            var offsets = memory.FindOffsets(exact, template, text, missing);

            Assert.Equal(3, offsets.Count);
            Assert.Equal(20, offsets[exact]);
            Assert.Equal(21, offsets[template]);
            Assert.Equal(40, offsets[text]);
        }

        [Fact]
        public void MaskedPatternSkipsOnlyWildcardPositions()
        {
            using var memory = NewMemory();

            Assert.Equal(20, memory.FindOffset(BytePattern.FromMaskedPattern(new byte[] { 0x48, 0x00, 0x05 }, "x?x")));
            Assert.True(memory.FindOffset(BytePattern.FromMaskedPattern(new byte[] { 0x48, 0x00, 0x06 }, "x?x")) < 0);
        }

        [Fact]
        public void GetOffsetThrowsForMissingPatternAndFindOffsetStaysNegative()
        {
            using var memory = NewMemory();
            var tooLong = BytePattern.FromPattern(new byte[65]);

            Assert.Equal(-2, memory.FindOffset(tooLong));
            Assert.Throws<ArgumentException>(() => memory.GetOffset(tooLong));
        }

        [Fact]
        public void TypedReadsDecodeTheRegionAndFailOutsideIt()
        {
            using var memory = NewMemory();

            Assert.Equal(0x40302010, memory.Read<int>((nint)23));
            Assert.Equal("Player", memory.ReadStringA(40, 6));
            Assert.False(memory.TryRead<long>((nint)60, out _));
            Assert.ThrowsAny<Exception>(() => memory.Read<long>((nint)60));
        }

        [Fact]
        public void TryFindProcessModuleMatchesModuleNameIgnoringCase()
        {
            var process = new FakeProcess(
                new ProcessModuleInformation { ModuleName = "game.exe", FilePath = @"C:\Game\game.exe", BaseAddress = 0x1000, Size = 0x200 },
                new ProcessModuleInformation { ModuleName = "engine.dll", FilePath = @"C:\Game\engine.dll", BaseAddress = 0x4000, Size = 0x300 });

            Assert.True(process.TryFindProcessModule("ENGINE.DLL", out var module));
            Assert.Equal(0x4000, module.BaseAddress);
            Assert.False(process.TryFindProcessModule(@"C:\Game\engine.dll", out _));
        }

        private sealed class FakeProcess : IProcess
        {
            public FakeProcess(params ProcessModuleInformation[] modules)
            {
                Modules = modules;
            }

            public string ProcessName => "game";

            public IMemoryContext Context => null;

            public IEnumerable<ProcessModuleInformation> Modules { get; }
        }
    }
}
