namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Kind of a LorraLia licence, stored by name in the licence attributes. Unknown is zero, so a
/// licence without the attribute reads as Unknown.
/// </summary>
public enum EyeLicenseType
{
    Unknown,
    Trial,
    Regular,
    Pro
}
