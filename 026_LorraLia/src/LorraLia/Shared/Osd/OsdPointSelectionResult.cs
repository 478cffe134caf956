/*
 * Immutable value pairing a point with region transformation matrices and the window under the
 * cursor.
 */
using System.Drawing;
using TordaLor.Native;

namespace LorraLia.Shared.Osd;

public readonly record struct OsdPointSelectionResult(Point Point, OsdRegionTransformationMatrices Matrices, IWindowHandle WindowUnderCursor);
