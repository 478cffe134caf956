/*
 * Turns a trigger's push-based OnTriggeredAsync stream into one awaitable result by taking the
 * first item it delivers after subscription. The method then returns that item's Value.
 */
using Drawing = System.Drawing;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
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

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class WindowCaptureTriggerExtensions
{
    public static async Task<TTriggerResult> FetchNextResult<TTriggerResult>(this IWindowCaptureTrigger<TTriggerResult> trigger)
        where TTriggerResult : ICaptureTriggerResult
    {
        // FirstOrDefaultAsync completes on the first item. If the stream completes empty, it
        // yields the default, which is null here, and the ?. turns that into a null result instead
        // of throwing. An error from the stream is rethrown by the await. A stream that neither
        // emits nor completes leaves the task pending forever.
        var result = (await trigger.OnTriggeredAsync.FirstOrDefaultAsync())?.Value;

        // Can be null when the stream ended without an item, so callers must check it.
        return result;
    }
}
