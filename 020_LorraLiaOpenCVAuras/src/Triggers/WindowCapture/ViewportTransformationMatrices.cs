/*
 * Bundles the 2D affine matrices that relate world, screen and window coordinates, plus
 * visual-effects and window-region matrices.
 */
using System.Numerics;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public readonly record struct ViewportTransformationMatrices
{
    public Matrix3x2 VisualEffects { get; init; }


    public Matrix3x2 ScreenToWindow { get; init; }

    public Matrix3x2 WindowRegion { get; init; }
    public Matrix3x2 WorldToScreen { get; init; }


    public Matrix3x2 WorldToWindow { get; init; }

    public Matrix3x2 ScreenToWorld { get; init; }
    public Matrix3x2 WindowToWorld { get; init; }

    /// <summary>
    /// Sets every matrix to Matrix3x2.Identity, so each conversion leaves points unchanged;
    /// default(ViewportTransformationMatrices) would hold all-zero matrices that send every point
    /// to the origin.
    /// </summary>
    public static readonly ViewportTransformationMatrices Identity = new()
    {
        VisualEffects = Matrix3x2.Identity,
        ScreenToWindow = Matrix3x2.Identity,
        WindowRegion = Matrix3x2.Identity,
        WorldToScreen = Matrix3x2.Identity,
        WorldToWindow = Matrix3x2.Identity,
        ScreenToWorld = Matrix3x2.Identity,
        WindowToWorld = Matrix3x2.Identity
    };
}
