namespace TordaLor.Audio.Services;

/// <summary>
/// Mutes or unmutes the audio sessions of a process.
/// </summary>
public interface IProcessAudioController
{
    void SetIsMutedByProcessId(bool isMuted, int processId);

    void SetIsMutedByProcessName(bool isMuted, string processName);
}
