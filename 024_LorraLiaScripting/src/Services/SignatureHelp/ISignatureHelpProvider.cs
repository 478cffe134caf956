/*
 * Callers test a typed character with IsTriggerCharacter or IsRetriggerCharacter, then ask
 * GetItemsAsync for the signature items at a document position, passing why help was requested.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace LorraLia.Scripting.Services.SignatureHelp;

public interface ISignatureHelpProvider
{
    bool IsTriggerCharacter(char ch);
    
    bool IsRetriggerCharacter(char ch);

    Task<SignatureHelpItems> GetItemsAsync(
        [DisallowNull] Document document,
        [DisallowNull] int position,
        [DisallowNull] SignatureHelpTriggerInfo triggerInfo,
        CancellationToken cancellationToken = default);
}
