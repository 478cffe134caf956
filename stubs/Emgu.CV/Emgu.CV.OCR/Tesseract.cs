// Stand-in for Emgu.CV's Tesseract OCR wrapper (the package is not served here): recognition handed on to the
// Tesseract engine that OpenCvSharp's text module carries (OCRTesseract), with the trained data of the language
// read from the tessdata folder given.
using System.Drawing;

namespace Emgu.CV.OCR;

public enum OcrEngineMode
{
    TesseractOnly = 0,
    LstmOnly = 1,
    TesseractLstmCombined = 2,
    Default = 3,
}

public sealed class Tesseract : IDisposable
{
    private readonly OpenCvSharp.Text.OCRTesseract ocr;
    private IInputArray image;
    private string text = string.Empty;
    private Word[] words = Array.Empty<Word>();

    public Tesseract(string dataPath, string language, OcrEngineMode mode)
    {
        ocr = OpenCvSharp.Text.OCRTesseract.Create(dataPath, language, null, (int)mode);
    }

    /// <summary>
    /// A recognized word, its confidence (0-100) and where it stands in the image.
    /// </summary>
    public readonly record struct Word(string Text, float Confidence, Rectangle Region);

    public void SetImage(IInputArray source)
    {
        image = source;
    }

    /// <summary>
    /// Recognizes the text of the image set last; 0 on success.
    /// </summary>
    public int Recognize()
    {
        using var mat = image.GetInputArray().GetMat();
        ocr.Run(mat, out text, out var rects, out var found, out var confidences, OpenCvSharp.Text.ComponentLevels.Word);
        words = found.Select((x, i) => new Word(x, confidences[i], new Rectangle(rects[i].X, rects[i].Y, rects[i].Width, rects[i].Height))).ToArray();
        return 0;
    }

    public string GetUTF8Text() => text;

    public Word[] GetWords() => words;

    public void Dispose()
    {
        ocr.Dispose();
    }
}
