/*
 * Lists the MSBuild project SDKs the code recognizes, with Unknown for others.
 */
namespace LorraLia.Repl;

public enum KnownMsbuildProjectSdk
{
    Unknown,
    MicrosoftNetSdk,
    MicrosoftNetSdkWeb,
    MicrosoftNetSdkWorker,
    MicrosoftNetSdkRazor,
    MicrosoftNetSdkWindowsDesktop,
    MicrosoftNetSdkBlazorWebAssembly
}
