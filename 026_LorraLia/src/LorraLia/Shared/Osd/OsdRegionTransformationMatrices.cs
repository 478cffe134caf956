namespace LorraLia.Shared.Osd;

/// <summary>
/// Transformations of a screen selection, carried with each OSD selection result.
/// </summary>
public readonly record struct OsdRegionTransformationMatrices;
