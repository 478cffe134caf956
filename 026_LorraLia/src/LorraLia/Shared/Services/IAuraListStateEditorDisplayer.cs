/*
 * Asynchronously shows an editor for the given list state evaluator.
 */
using System.Threading.Tasks;

namespace LorraLia.Shared.Services;

public interface IAuraListStateEditorDisplayer
{
    Task Show(IAuraListStateEvaluator listStateEvaluator);
}
