/*
 * Contract for a runnable aura action: a busy flag, cancellation support, and a blocking or
 * awaitable run taking an optional parent token.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Actions;

public interface IAuraAction : IAuraEntity
{
    bool IsBusy { get; }
    bool SupportsCancellation { get; }
    
    void Cancel();
    
    void Execute(CancellationToken parentToken = default);
    
    Task ExecuteAsync(CancellationToken parentToken = default);
}
