/*
 * An immutable value that pairs a confidence score with the label it was given, plus an optional
 * class index. Because it is a readonly record struct, two instances are equal only when the
 * score, the label and the index all match by value. Score and Label are required, so an object
 * initializer that leaves either one out does not compile.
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

public readonly record struct YoloClassification
{
    /// <summary>
    /// Required, but no range is enforced here; the value is stored exactly as given.
    /// </summary>
    public required float Score { get; init; }
    
    public required YoloLabel Label { get; init; }
    
    /// <summary>
    /// Not required, so an omitted index reads as 0, which looks the same as a real index 0.
    /// </summary>
    public int ClassIdx { get; init; }
}
