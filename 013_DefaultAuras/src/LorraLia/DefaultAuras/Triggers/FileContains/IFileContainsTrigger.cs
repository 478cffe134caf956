/*
 * Trigger contract pairing a settable target file with a read-only switchable text evaluator for
 * matching text.
 */
using System.IO;
using LorraLia.Shared.Triggers;
using TordaLor.UI.Evaluators;

namespace LorraLia.DefaultAuras.Triggers.FileContains;

public interface IFileContainsTrigger : IAuraTrigger {
    FileInfo TargetFile { get; set; }
    ISwitchableTextEvaluatorViewModel TextEvaluator { get; }
}
