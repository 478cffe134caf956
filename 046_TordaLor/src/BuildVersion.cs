/*
 * Holds two version strings and a lookup that turns integer codes into negative character shifts.
 */
namespace TordaLor;

internal sealed class BuildVersion
{
    internal const string FrameworkAssemblyVersion = "6.5.1.0";
    internal const string AssemblyFileVersion = "3.4.0.0";

    internal static int GetCharacterShift(int code)
    {
        // For example, code 48 yields -9, and an unlisted code such as 46 falls through to -1.
        return code switch
        {
            45 => -50,
            47 => -15,
            48 => -9,
            55 => -11,
            58 => -14,
            59 => -31,
            _ => -1
        };
    }
}
