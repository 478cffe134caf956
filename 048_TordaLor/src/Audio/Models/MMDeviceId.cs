namespace TordaLor.Audio.Models;

/// <summary>
/// Identifies an audio endpoint (MMDevice) by its system id.
/// </summary>
public readonly record struct MMDeviceId(string Id);
