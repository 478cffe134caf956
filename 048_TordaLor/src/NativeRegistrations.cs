using TordaLor.Audio.Services;
using TordaLor.Resources.Notifications;
using TordaLor.Services;
using Unity;
using Unity.Extension;

namespace TordaLor.Native;

/// <summary>
/// Registers the services of this part that the program's jobs call: the 7-zip archiver that the crash
/// report dialog packs its report with, and the notifications sound library that the PlaySound scripting API reads.
/// </summary>
public sealed class NativeRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container.RegisterSingleton<ISevenZipWrapper, SevenZipWrapper>();
        Container.RegisterSingleton<IEmbeddedSoundLibrarySource, EmbeddedSoundLibrarySource>();
    }
}
