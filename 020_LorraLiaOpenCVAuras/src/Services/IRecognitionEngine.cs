/*
 * Text recognition engine that reads a grayscale image, optionally returning per-character data.
 */
using System;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Services
{
    public interface IRecognitionEngine : IDisposable
    {
        /// <summary>
        /// Unique identifier of the engine
        /// </summary>
        string Id { get; }
        
        string Language { get; }
        
        RecognitionResult Recognize(Image<Gray, byte> source, bool includeCharacterData);
    }
}
