/*
 * Describes one label by id, name and kind, with an associated color.
 */
using System.Drawing;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public readonly record struct YoloLabel
{
    public Int32 Id { get; init; }

    public String Name { get; init; }

    public YoloLabelKind Kind { get; init; }

    public Color Color { get; init; }
}
