/*
 * Defines an asynchronous contract that takes one binary resource reference and returns another,
 * and can be cancelled through the token.
 */
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Modularity;

namespace LorraLia.Graphics.Services;

public interface IImageBinaryResourceResolver
{
    Task<BinaryResourceRef> ToWpfImage(BinaryResourceRef resourceRef, CancellationToken cancellationToken);
}
