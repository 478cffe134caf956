/*
 * Declares a step that takes compiled assembly bytes and asynchronously returns rewritten bytes or
 * null.
 */
namespace LorraLia.Web.Repl.Weavers;

public interface IReplAssemblyWeaver
{
    Task<byte[]?> Apply(byte[] assemblyBytes);
}
