/*
 * Lists known recognition engines and looks one up by id, yielding non-null when found.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.OpenCVAuras.Services
{
    public interface IRecognitionEngineProvider
    {
        IEnumerable<IRecognitionEngine> KnownEngines { get; }
        
        bool TryResolveById(string engineId, [MaybeNullWhen(false)] out IRecognitionEngine engine);
    }
}
