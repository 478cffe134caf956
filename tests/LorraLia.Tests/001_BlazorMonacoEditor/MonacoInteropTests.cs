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
