using System.Collections.Immutable;
using System.IO;
using Emgu.CV;
using Emgu.CV.OCR;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// Text recognition by Tesseract (Emgu.CV's OCR wrapper) with the trained data of Language ("eng.traineddata"),
/// looked up in TESSDATA_PREFIX, the program's tessdata folder, then the folders a Tesseract install uses. The
/// engine is loaded on the first recognition.
/// </summary>
internal sealed class TesseractRecognitionEngine : IRecognitionEngine
{
    private readonly object gate = new();
    private Tesseract tesseract;

    public TesseractRecognitionEngine(string language)
    {
        Language = language;
    }

    public string Id => $"Tesseract-{Language}";

    public string Language { get; }

    public RecognitionResult Recognize(Image<Gray, byte> source, bool includeCharacterData)
    {
        lock (gate)
        {
            tesseract ??= new Tesseract(FindDataPath(), Language, OcrEngineMode.Default);
            tesseract.SetImage(source);
            tesseract.Recognize();
            var text = tesseract.GetUTF8Text() ?? string.Empty;
            var segments = includeCharacterData
                ? tesseract.GetWords().Select(x => new RecognizedTextSegment { Text = x.Text, Score = x.Confidence / 100, Region = x.Region }).ToImmutableArray()
                : ImmutableArray<RecognizedTextSegment>.Empty;
            return new RecognitionResult { Text = text.Trim(), DebugData = text, Characters = segments };
        }
    }

    public void Dispose()
    {
        lock (gate)
        {
            tesseract?.Dispose();
            tesseract = null;
        }
    }

    private string FindDataPath()
    {
        var candidates = new[]
        {
            Environment.GetEnvironmentVariable("TESSDATA_PREFIX"),
            Path.Combine(AppContext.BaseDirectory, "tessdata"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Tesseract-OCR", "tessdata"),
            "/usr/share/tesseract-ocr/5/tessdata",
            "/usr/share/tesseract-ocr/4.00/tessdata",
            "/usr/share/tessdata",
        };
        return candidates.FirstOrDefault(x => !string.IsNullOrEmpty(x) && File.Exists(Path.Combine(x, $"{Language}.traineddata")))
               ?? throw new FileNotFoundException($"No trained data of language {Language} found, looked in {string.Join(", ", candidates.Where(x => !string.IsNullOrEmpty(x)))}");
    }
}
