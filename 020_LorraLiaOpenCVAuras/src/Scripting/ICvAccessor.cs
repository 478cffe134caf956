/*
 * Gives scripts one interface for computer-vision queries on a captured window: image, colour,
 * text and ML searches, pixel counting and raw pixel access, plus on-screen display and profiling
 * switches. Most searches have a Raw form that returns a `WindowImageProcessedEventArgs` with the
 * full detection result. Image, pixel and text searches also have short forms returning a
 * `Rectangle`, `Point` or string. The default interface methods contain no search logic: they
 * split a region into four ints or unpack a colour from an int, then forward to the abstract
 * members.
 */
using System;
using System.Drawing;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.OpenCVAuras.Triggers.TextSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Scripting
{
    public interface ICvAccessor : IDisposable
    {
        ComputerVisionAccessorArgs Args { get; }
        
        /// <summary>
        /// Set by `EnableOsd` and `DisableOsd`; the accessor returns itself from both so calls can
        /// be chained.
        /// </summary>
        bool IsOsdEnabled { get; set; }
        
        /// <summary>
        /// `EnableOsd` writes this before turning the display on; the parameterless form uses 10.
        /// </summary>
        float OsdFps { get; set; }
        bool IsProfilingEnabled { get; set; }
        
        StackExchange.Profiling.MiniProfiler Profiler { get; }

        #region ImageSearch
        
        /// <summary>
        /// An omitted region is `default(Rectangle)`, all zeros, and an omitted threshold is null.
        /// How either is interpreted is left to the implementation.
        /// </summary>
        WindowImageProcessedEventArgs<IImageSearchDetectionResult> ImageSearchRaw(string imageFilePath, Percentage? similarityThreshold = null, Rectangle region = default);
        WindowImageProcessedEventArgs<IImageSearchDetectionResult> ImageSearchRaw(BinaryResourceRef image, Percentage? similarityThreshold = null, Rectangle region = default);

        /// <summary>
        /// `Rectangle` takes x, y, width and height, not right and bottom. For example, (10, 20,
        /// 100, 50) covers x 10–109 and y 20–69.
        /// </summary>
        WindowImageProcessedEventArgs<IImageSearchDetectionResult> ImageSearchRaw(string imageFilePath, Percentage? similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return ImageSearchRaw(imageFilePath, similarityThreshold, new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        /// <summary>
        /// No threshold is given, so null is forwarded.
        /// </summary>
        WindowImageProcessedEventArgs<IImageSearchDetectionResult> ImageSearchRaw(string imageFilePath, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return ImageSearchRaw(imageFilePath, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        #endregion

        #region ColorSearch

        WindowImageProcessedEventArgs<IColorSearchDetectionResult> ColorCheckRaw(Color color, Percentage? similarityThreshold = null, Rectangle region = default);
        
        WindowImageProcessedEventArgs<IColorSearchDetectionResult> PixelSearchRaw(Color color, Percentage? similarityThreshold = null, Rectangle region = default);

        Color GetRegionColor(Rectangle region);

        Color GetPixelColor(Point location);

        #endregion

        #region TextSearch
        
        WindowImageProcessedEventArgs<ITextSearchDetectionResult> TextSearchRaw(bool includeTextSegments = false, Rectangle region = default, string engineId = null);

        #endregion

        #region MLSearch
        
        /// <summary>
        /// Takes two separate thresholds, one for confidence and one for intersection-over-union,
        /// and either may be null.
        /// </summary>
        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(string mlModelFilePath, Percentage? confidenceThreshold = null, Percentage? iouThreshold = null, Rectangle region = default);
        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(BinaryResourceRef mlModel, Percentage? confidenceThreshold = null, Percentage? iouThreshold = null, Rectangle region = default);
        
        /// <summary>
        /// Both thresholds are forwarded as null.
        /// </summary>
        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(string mlModelFilePath, Rectangle region)
        {
            return MLSearchRaw(mlModelFilePath, null, null, region);
        }

        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(string mlModelFilePath, Percentage? confidenceThreshold, Percentage? iouThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return MLSearchRaw(mlModelFilePath, confidenceThreshold, iouThreshold, new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        /// <summary>
        /// The intersection-over-union threshold is forwarded as null.
        /// </summary>
        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(string mlModelFilePath, Percentage? confidenceThreshold, Rectangle region)
        {
            return MLSearchRaw(mlModelFilePath, confidenceThreshold, null, region);
        }

        /// <summary>
        /// Resolves to the `Rectangle` overload above, so the intersection-over-union threshold
        /// again ends up null.
        /// </summary>
        WindowImageProcessedEventArgs<IMLSearchDetectionResult> MLSearchRaw(string mlModelFilePath, Percentage? confidenceThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return MLSearchRaw(mlModelFilePath, confidenceThreshold, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        #endregion
        
        #region ImageSearch
        
        Rectangle ImageSearch(string imageFilePath, Percentage? similarityThreshold = null, Rectangle region = default);

        /// <summary>
        /// Passes a null threshold. The non-nullable `Percentage` overloads below stay
        /// distinguishable from this one by argument type.
        /// </summary>
        Rectangle ImageSearch(string imageFilePath, Rectangle region)
        {
            return ImageSearch(imageFilePath, null, region);
        }

        /// <summary>
        /// The named `region: default` forwards the all-zero rectangle explicitly.
        /// </summary>
        Rectangle ImageSearch(string imageFilePath, Percentage similarityThreshold)
        {
            return ImageSearch(imageFilePath, similarityThreshold, region: default);
        }
        
        Rectangle ImageSearch(string imageFilePath, Percentage similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return ImageSearch(imageFilePath, similarityThreshold, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        Rectangle ImageSearch(string imageFilePath, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return ImageSearch(imageFilePath, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        #endregion

        #region ColorSearch

        Point PixelSearch(Color color, Percentage? similarityThreshold = null, Rectangle region = default);

        /// <summary>
        /// Passes a null threshold along with the region.
        /// </summary>
        Point PixelSearch(Color color, Rectangle region)
        {
            return PixelSearch(color, null, region);
        }

        Point PixelSearch(Color color, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return PixelSearch(color, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        Point PixelSearch(Color color, Percentage similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return PixelSearch(color, similarityThreshold, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        /// <summary>
        /// The int is read as ARGB: bits 24–31 are alpha, 16–23 red, 8–15 green and 0–7 blue. For
        /// example, 0x00FF8000 gives A 0, R 255, G 128, B 0, so a six-digit RGB value yields alpha
        /// 0. Masking with 0xFF makes the sign-extending shift of negative values harmless.
        /// </summary>
        Point PixelSearch(int color)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor);
        }

        /// <summary>
        /// Same unpacking as above; the non-nullable threshold converts implicitly to the nullable
        /// parameter.
        /// </summary>
        Point PixelSearch(int color, Percentage similarityThreshold)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor, similarityThreshold);
        }

        /// <summary>
        /// Unpacks the colour the same way and forwards with a null threshold.
        /// </summary>
        Point PixelSearch(int color, Rectangle region)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor, region);
        }

        Point PixelSearch(int color, Percentage similarityThreshold, Rectangle region)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor, similarityThreshold, region);
        }
        
        /// <summary>
        /// Forwards to the `Color` overload that takes four ints, which builds the rectangle and
        /// passes a null threshold.
        /// </summary>
        Point PixelSearch(int color, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor, regionX, regionY, regionWidth, regionHeight);
        }
        
        /// <summary>
        /// Builds the rectangle directly and keeps the given threshold.
        /// </summary>
        Point PixelSearch(int color, Percentage similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
            return PixelSearch(drawColor, similarityThreshold, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }
        #endregion

        #region TextSearch
        
        string TextSearch(Rectangle region = default, string engineId = null);

        /// <summary>
        /// Passes no engine id, so null is forwarded.
        /// </summary>
        string TextSearch(int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return TextSearch(new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }
        #endregion

        #region Match Color Count

        int CountPixels(Color color, Percentage? similarityThreshold = null, Rectangle region = default);

        /// <summary>
        /// Accepts a nullable threshold, so callers can pass null and still give the region as four
        /// ints.
        /// </summary>
        int CountPixels(Color color, Percentage? similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return CountPixels(color, similarityThreshold, new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        int CountPixels(Color color, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            return CountPixels(color, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        /// <summary>
        /// Unpacks `colorArgb` with the same bit layout as the `PixelSearch` overloads.
        /// </summary>
        int CountPixels(int colorArgb, Percentage? similarityThreshold, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((colorArgb >> 24) & 0xFF), (byte)((colorArgb >> 16) & 0xFF), (byte)((colorArgb >> 8) & 0xFF), (byte)(colorArgb & 0xFF));
            return CountPixels(drawColor, similarityThreshold, new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        /// <summary>
        /// Same unpacking, with a null threshold.
        /// </summary>
        int CountPixels(int colorArgb, int regionX, int regionY, int regionWidth, int regionHeight)
        {
            var drawColor = System.Drawing.Color.FromArgb((byte)((colorArgb >> 24) & 0xFF), (byte)((colorArgb >> 16) & 0xFF), (byte)((colorArgb >> 8) & 0xFF), (byte)(colorArgb & 0xFF));
            return CountPixels(drawColor, region: new Rectangle(regionX, regionY, regionWidth, regionHeight));
        }

        #endregion

        #region ProcessPixels

        /// <summary>
        /// Hands the caller a `Bgr` byte image of the region and returns whatever the function
        /// computes from it.
        /// </summary>
        T ProcessPixels<T>(Func<Emgu.CV.Image<Emgu.CV.Structure.Bgr,byte>, T> imageProcessor, Rectangle region = default);
        
        void ProcessPixels(Action<Emgu.CV.Image<Emgu.CV.Structure.Bgr,byte>> imageProcessor, Rectangle region = default);

        #endregion

        #region Profiling Support

        /// <summary>
        /// Uses 10 frames per second.
        /// </summary>
        ICvAccessor EnableOsd()
        {
            return EnableOsd(10);
        }

        /// <summary>
        /// Returns this, so calls chain, as in `accessor.EnableOsd(30).EnableProfiling()`.
        /// </summary>
        ICvAccessor EnableOsd(float fps)
        {
            OsdFps = fps;
            IsOsdEnabled = true;
            return this;
        }
        
        /// <summary>
        /// Leaves `OsdFps` as it was, so a later `EnableOsd` with an explicit rate replaces it.
        /// </summary>
        ICvAccessor DisableOsd()
        {
            IsOsdEnabled = false;
            return this;
        }

        ICvAccessor EnableProfiling()
        {
            IsProfilingEnabled = true;
            return this;
        }

        ICvAccessor DisableProfiling()
        {
            IsProfilingEnabled = false;
            return this;
        }
        
        #endregion
    }
}
