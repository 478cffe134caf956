using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// Similarity of two colours in percent: 100 for equal colours. EuclideanDistance takes the distance in RGB space
/// against the largest one (black to white); CIEDE2000 takes the perceived difference ΔE00 of the colours in CIE
/// Lab (sRGB, D65), 100 - ΔE00, at least 0.
/// </summary>
internal static class ColorSimilarityCalculator
{
    private static readonly double MaxRgbDistance = Math.Sqrt(3 * 255d * 255d);

    public static double CalculateSimilarityPercent(ColorSimilarityMethod method, Bgr first, Bgr second)
    {
        return method switch
        {
            ColorSimilarityMethod.EuclideanDistance => 100 * (1 - Math.Sqrt(
                Math.Pow(first.Red - second.Red, 2) + Math.Pow(first.Green - second.Green, 2) + Math.Pow(first.Blue - second.Blue, 2)) / MaxRgbDistance),
            ColorSimilarityMethod.CIEDE2000 => Math.Max(0, 100 - DeltaE2000(ToLab(first), ToLab(second))),
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, "Unknown similarity method")
        };
    }

    private static (double L, double A, double B) ToLab(Bgr color)
    {
        static double Linear(double channel)
        {
            var c = channel / 255;
            return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        static double F(double t) => t > 216d / 24389 ? Math.Cbrt(t) : (24389d / 27 * t + 16) / 116;

        var r = Linear(color.Red);
        var g = Linear(color.Green);
        var b = Linear(color.Blue);
        var x = (0.4124564 * r + 0.3575761 * g + 0.1804375 * b) / 0.95047;
        var y = 0.2126729 * r + 0.7151522 * g + 0.0721750 * b;
        var z = (0.0193339 * r + 0.1191920 * g + 0.9503041 * b) / 1.08883;
        return (116 * F(y) - 16, 500 * (F(x) - F(y)), 200 * (F(y) - F(z)));
    }

    private static double DeltaE2000((double L, double A, double B) first, (double L, double A, double B) second)
    {
        static double Degrees(double radians) => radians * 180 / Math.PI;
        static double Radians(double degrees) => degrees * Math.PI / 180;

        var c1 = Math.Sqrt(first.A * first.A + first.B * first.B);
        var c2 = Math.Sqrt(second.A * second.A + second.B * second.B);
        var cMean = (c1 + c2) / 2;
        var g = 0.5 * (1 - Math.Sqrt(Math.Pow(cMean, 7) / (Math.Pow(cMean, 7) + Math.Pow(25, 7))));
        var a1 = (1 + g) * first.A;
        var a2 = (1 + g) * second.A;
        var c1p = Math.Sqrt(a1 * a1 + first.B * first.B);
        var c2p = Math.Sqrt(a2 * a2 + second.B * second.B);
        var h1p = c1p == 0 ? 0 : (Degrees(Math.Atan2(first.B, a1)) + 360) % 360;
        var h2p = c2p == 0 ? 0 : (Degrees(Math.Atan2(second.B, a2)) + 360) % 360;

        var deltaL = second.L - first.L;
        var deltaC = c2p - c1p;
        var deltaH = c1p * c2p == 0 ? 0 : h2p - h1p > 180 ? h2p - h1p - 360 : h2p - h1p < -180 ? h2p - h1p + 360 : h2p - h1p;
        var deltaHp = 2 * Math.Sqrt(c1p * c2p) * Math.Sin(Radians(deltaH / 2));

        var lMean = (first.L + second.L) / 2;
        var cpMean = (c1p + c2p) / 2;
        var hpMean = c1p * c2p == 0 ? h1p + h2p : Math.Abs(h1p - h2p) <= 180 ? (h1p + h2p) / 2 : h1p + h2p < 360 ? (h1p + h2p + 360) / 2 : (h1p + h2p - 360) / 2;
        var t = 1 - 0.17 * Math.Cos(Radians(hpMean - 30)) + 0.24 * Math.Cos(Radians(2 * hpMean)) + 0.32 * Math.Cos(Radians(3 * hpMean + 6)) - 0.20 * Math.Cos(Radians(4 * hpMean - 63));
        var sl = 1 + 0.015 * Math.Pow(lMean - 50, 2) / Math.Sqrt(20 + Math.Pow(lMean - 50, 2));
        var sc = 1 + 0.045 * cpMean;
        var sh = 1 + 0.015 * cpMean * t;
        var rt = -2 * Math.Sqrt(Math.Pow(cpMean, 7) / (Math.Pow(cpMean, 7) + Math.Pow(25, 7))) * Math.Sin(Radians(60 * Math.Exp(-Math.Pow((hpMean - 275) / 25, 2))));
        return Math.Sqrt(Math.Pow(deltaL / sl, 2) + Math.Pow(deltaC / sc, 2) + Math.Pow(deltaHp / sh, 2) + rt * (deltaC / sc) * (deltaHp / sh));
    }
}
