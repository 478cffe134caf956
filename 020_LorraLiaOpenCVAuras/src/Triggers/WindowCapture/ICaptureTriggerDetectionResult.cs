/*
 * Common result of one captured frame: optional bounds and a nullable success, plus an annotated
 * success state.
 */
using System.Drawing;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerDetectionResult
{
    Rectangle? Bounds { get; }
    
    bool? Success { get; }

    Annotated<bool?> SuccessState { get; init; }
}
