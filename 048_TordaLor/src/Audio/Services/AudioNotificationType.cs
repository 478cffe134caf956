namespace TordaLor.Audio.Services;

/// <summary>
/// A notification sound, named as the notifications sound library (IEmbeddedSoundLibrarySource) lists it.
/// </summary>
public readonly record struct AudioNotificationType(string Name);
