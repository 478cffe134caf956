/*
 * Rewrites an assembly passed as raw bytes and asynchronously returns the resulting bytes.
 */
namespace LorraLia.Repl.Weavers
{
    public interface IReplAssemblyWeaver
    {
        Task<byte[]> Apply(byte[] assemblyBytes);
    }
}
