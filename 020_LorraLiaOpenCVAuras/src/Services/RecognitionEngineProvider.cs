using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// The text engines of the program: Tesseract for English. An empty id names the first engine.
/// </summary>
internal sealed class RecognitionEngineProvider : IRecognitionEngineProvider
{
    public IEnumerable<IRecognitionEngine> KnownEngines { get; } = new IRecognitionEngine[] { new TesseractRecognitionEngine("eng") };

    public bool TryResolveById(string engineId, [MaybeNullWhen(false)] out IRecognitionEngine engine)
    {
        engine = string.IsNullOrEmpty(engineId)
            ? KnownEngines.FirstOrDefault()
            : KnownEngines.FirstOrDefault(x => string.Equals(x.Id, engineId, StringComparison.OrdinalIgnoreCase));
        return engine != null;
    }
}
