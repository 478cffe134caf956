namespace LorraLia.Repl;

/// <summary>
/// Packages of the program itself: the SDK that the running program serves to scripts, and its other packages.
/// </summary>
public static class CsharpPackageReferenceExtensions
{
    public static bool IsLorraLiaSdkReference(this CsharpPackageReference packageReference)
    {
        return packageReference.Id?.StartsWith("LorraLia.SDK", StringComparison.OrdinalIgnoreCase) == true;
    }

    public static bool IsLorraLiaReference(this CsharpPackageReference packageReference)
    {
        return packageReference.Id?.StartsWith("LorraLia.", StringComparison.OrdinalIgnoreCase) == true;
    }
}
