/*
 * An immutable value for one detection. Only the score and the bounding rectangle are required;
 * the label, the class index, the sample index and the mask fall back to their defaults. The type
 * does not implement IDisposable, so whoever holds a prediction with a mask must call Mask.Dispose
 * to release the mask image. Because of struct copying, that release also affects every copy of
 * the prediction.
 */
using Drawing = System.Drawing;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using DynamicData;
using DynamicData.Binding;
using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Quality;
using Emgu.CV.Reg;
using Emgu.CV.Structure;
using Emgu.CV.Tracking;
using Emgu.CV.Util;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.ML.Yolo.BarracudaOnnx;
using LorraLia.OpenCVAuras.ML.Yolo.RawOnnx;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Scaffolding.Wpf;
using LorraLia.OpenCVAuras.Metadata.Auras;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using GuiLabs.Undo;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.Casting;
using TordaLor.Scaffolding.Wpf;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using TordaLor.UI;
using YamlDotNet.Serialization;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Rgba, byte>;
using Size = System.Drawing.Size;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public readonly record struct YoloPrediction
{
    public required float Score { get; init; }
    
    public required RectangleF Rectangle { get; init; }
    
    /// <summary>
    /// An omitted label is default(YoloLabel), whose Name is null.
    /// </summary>
    public YoloLabel Label { get; init; }
    
    public int ClassIdx { get; init; }
    
    /// <summary>
    /// Reads as 0 when not set.
    /// </summary>
    public int SampleIdx { get; init; }
    
    /// <summary>
    /// When this is left unset, MaskImage is null. Dispose tolerates that, but DrawMask calls Copy
    /// on the image, so check MaskImage before drawing.
    /// </summary>
    public YoloMask Mask { get; init; }
}
