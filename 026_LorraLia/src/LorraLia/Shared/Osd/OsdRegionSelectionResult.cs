/*
 * Immutable value pairing a rectangle with region transformation matrices and the window under the
 * cursor.
 */
using System.Drawing;
using TordaLor.Native;

namespace LorraLia.Shared.Osd;

public readonly record struct OsdRegionSelectionResult(Rectangle Region, OsdRegionTransformationMatrices Matrices, IWindowHandle WindowUnderCursor);
