/*
 * Holds one classification result: its score, its label and a class index.
 */
namespace LorraLia.OpenCVAuras.ML.Yolo;

public readonly record struct YoloClassification
{
    public required float Score { get; init; }

    public required YoloLabel Label { get; init; }

    public int ClassIdx { get; init; }
}
