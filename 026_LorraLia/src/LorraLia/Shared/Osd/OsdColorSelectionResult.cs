/*
 * Immutable value holding a picked color, its point, the region transformation matrices and the
 * window under the cursor.
 */
using System.Drawing;
using TordaLor.Native;

namespace LorraLia.Shared.Osd;

public readonly record struct OsdColorSelectionResult(Color Color, Point Point, OsdRegionTransformationMatrices Matrices, IWindowHandle WindowUnderCursor);
