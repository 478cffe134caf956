#pragma warning disable 1591

namespace LorraLia.UI {
    /// <summary>
    /// App
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatformAttribute("windows")]
    public class App : TordaLor.UI.ApplicationBase {
    }
}

#pragma warning restore 1591
