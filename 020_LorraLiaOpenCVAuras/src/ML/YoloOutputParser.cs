using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.ML.OnnxRuntime;

namespace LorraLia.OpenCVAuras.ML.Yolo;

/// <summary>
/// Reads the detection output of a YOLO (v8 and later) model, [1, 4 + classes (+ extras), boxes]: each box is its
/// centre, width and height in the model's input space followed by one score per class. Boxes whose best class
/// reaches the description's Confidence are kept, a box overlapping a better one of its class by more than Overlap
/// (intersection over union) is dropped, and the rest are scaled to the image size. Masks are not read.
/// </summary>
internal sealed class YoloOutputParser : IYoloOutputParser
{
    public IReadOnlyList<YoloPrediction> Parse(IReadOnlyCollection<NamedOnnxValue> outputs, Size imageSize, YoloModelDescription model, MLMaskProcessingType maskProcessingType)
    {
        var output = outputs.First().AsTensor<float>();
        var channels = output.Dimensions[1];
        var boxes = output.Dimensions[2];
        var classes = model.Labels is { Count: > 0 } labels ? Math.Min(labels.Count, channels - 4) : channels - 4;
        var scaleX = imageSize.Width / (float)model.Size.Width;
        var scaleY = imageSize.Height / (float)model.Size.Height;

        var candidates = new List<YoloPrediction>();
        for (var box = 0; box < boxes; box++)
        {
            var classIdx = 0;
            var score = float.MinValue;
            for (var cls = 0; cls < classes; cls++)
            {
                var classScore = output[0, 4 + cls, box];
                if (classScore > score)
                {
                    score = classScore;
                    classIdx = cls;
                }
            }

            if (score < model.Confidence)
            {
                continue;
            }

            var width = output[0, 2, box];
            var height = output[0, 3, box];
            candidates.Add(new YoloPrediction
            {
                Score = score,
                Rectangle = new RectangleF((output[0, 0, box] - width / 2) * scaleX, (output[0, 1, box] - height / 2) * scaleY, width * scaleX, height * scaleY),
                Label = YoloModel.LabelOf(model, classIdx),
                ClassIdx = classIdx,
                SampleIdx = box,
            });
        }

        var kept = new List<YoloPrediction>();
        foreach (var candidate in candidates.OrderByDescending(x => x.Score))
        {
            if (kept.All(x => x.ClassIdx != candidate.ClassIdx || IntersectionOverUnion(x.Rectangle, candidate.Rectangle) <= model.Overlap))
            {
                kept.Add(candidate);
            }
        }

        return kept;
    }

    private static float IntersectionOverUnion(RectangleF first, RectangleF second)
    {
        var intersection = RectangleF.Intersect(first, second);
        var intersectionArea = intersection.Width * intersection.Height;
        var unionArea = first.Width * first.Height + second.Width * second.Height - intersectionArea;
        return unionArea <= 0 ? 0 : intersectionArea / unionArea;
    }
}
