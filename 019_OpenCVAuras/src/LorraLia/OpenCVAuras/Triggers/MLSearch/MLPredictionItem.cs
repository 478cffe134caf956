/*
 * A display row for one prediction: name, score, WPF colour and integer pixel bounds, with
 * read-only text forms of the bounds, size and location. The text properties are recomputed on
 * every read from the current Bounds, so they always match it. Formatting goes through
 * FormattableString.Invariant. Being a record class, two items are equal when all stored members
 * are equal.
 */
using Drawing = System.Drawing;
using System;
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
using Range = System.Range;
using Size = System.Drawing.Size;
using Rect = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public sealed record MLPredictionItem
{
    /// <summary>
    /// Required, so every initializer must supply a name.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Defaults to 0 when not set.
    /// </summary>
    public float Score { get; init; }
    
    public System.Windows.Media.Color Color { get; init; }
    
    /// <summary>
    /// An integer rectangle, while YoloPrediction.Rectangle is a RectangleF, so filling this field
    /// from a prediction needs rounding or truncation.
    /// </summary>
    public Drawing.Rectangle Bounds { get; init; }
    
    /// <summary>
    /// Uses Rectangle's standard text form; for example, Rectangle(10,20,30,40) gives
    /// "{X=10,Y=20,Width=30,Height=40}".
    /// </summary>
    public string BoundsAsString => FormattableString.Invariant($"{Bounds}");

    /// <summary>
    /// For the same rectangle this gives "{Width=30, Height=40}".
    /// </summary>
    public string SizeAsString => FormattableString.Invariant($"{Bounds.Size}");
    
    /// <summary>
    /// For the same rectangle this gives "{X=10,Y=20}".
    /// </summary>
    public string LocationAsString => FormattableString.Invariant($"{Bounds.Location}");
};
