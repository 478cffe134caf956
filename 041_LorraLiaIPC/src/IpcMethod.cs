/*
 * Gives the IPC method names Version and ImportFromUrl as typed values.
 */
namespace LorraLia.IPC;

public enum IpcMethod
{
    Version,
    ImportFromUrl,
}
