/*
 * List evaluator for a folder, with a condition type that is nullable and settable.
 */
namespace LorraLia.Shared.Services;

public interface IAuraListEvaluatorForFolder : IAuraListEvaluator
{
    public IFolder Folder { get; }
    public string FolderId { get; }
    public AuraEvaluatorConditionType? Condition { get; set; }
}
