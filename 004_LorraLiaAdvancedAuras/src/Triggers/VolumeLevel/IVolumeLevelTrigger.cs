using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Audio.Models;

namespace LorraLia.AdvancedAuras.Triggers.VolumeLevel;

public interface IVolumeLevelTrigger : IAuraTrigger
{
    MMDeviceId DeviceId { get; set; }

    WindowMatchExpression TargetWindow { get; set; }

    AudioSourceType AudioSourceType { get; set; }

    float MinTargetLevel { get; set; }

    /// <summary>
    /// The peak level last read from the source, 0 to 1.
    /// </summary>
    float CurrentLevel { get; }
}
