using System.Text.Json;
using BlazorMonacoEditor.Interop;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace LorraLia.Tests.BlazorMonacoEditor
{
    public class MonacoInteropTests
    {
        [Fact]
        public void EditOperationSerializesToEditorShapeWithoutDefaults()
        {
            var operation = new SingleEditOperation
            {
                Range = new MonacoRange { StartLineNumber = 2, StartColumn = 0, EndLineNumber = 2, EndColumn = 5 },
                Text = "abc"
            };

            var json = JsonSerializer.Serialize(operation);

            Assert.Equal("{\"range\":{\"startLineNumber\":2,\"endLineNumber\":2,\"endColumn\":5},\"text\":\"abc\"}", json);
        }

        [Theory]
        [InlineData("a", "a", "x", true)]
        [InlineData("a", "b", "x", false)]
        [InlineData("a", "a", "y", false)]
        public void IdentifiedEditOperationEqualityCoversIdentifierAndEdit(string id1, string id2, string text2, bool expected)
        {
            var range = new MonacoRange { StartLineNumber = 1, StartColumn = 1, EndLineNumber = 1, EndColumn = 2 };
            var first = new IdentifiedSingleEditOperation { Identifier = id1, Range = range, Text = "x" };
            var second = new IdentifiedSingleEditOperation { Identifier = id2, Range = range, Text = text2 };

            Assert.Equal(expected, first == second);
            Assert.Equal(first, first.Clone());
        }

        [Fact]
        public async Task TextModelNotifiesAfterNewTextIsSet()
        {
            var model = new TextModel { Path = "a.cs", Text = SourceText.From("old") };
            string seen = null;
            using var subscription = model.WhenChanged.Subscribe(_ => seen = model.Text.ToString());

            await model.SetTextAsync(SourceText.From("new"));

            Assert.Equal("new", seen);
            Assert.Equal("new", (await model.GetTextAsync()).ToString());
        }
    }
}
