/*
 * LibGit2Sharp object-database backend that advertises read, write, stream, exists and enumeration
 * operations but stores nothing. Every lookup reports GIT_ENOTFOUND with null or default outputs.
 * Every write returns the generic error. Enumeration succeeds without visiting any object.
 */
using System.IO;
using LibGit2Sharp;

namespace LorraLia.Repl.Git;

public sealed class LiteDbOdb : OdbBackend
{
    /// <summary>
    /// libgit2's generic error code.
    /// </summary>
    private const int GitError = -1;

    protected override OdbBackendOperations SupportedOperations =>
        OdbBackendOperations.Read |
        OdbBackendOperations.ReadPrefix |
        OdbBackendOperations.ReadHeader |
        OdbBackendOperations.Write |
        OdbBackendOperations.ReadStream |
        OdbBackendOperations.WriteStream |
        OdbBackendOperations.Exists |
        OdbBackendOperations.ExistsPrefix |
        OdbBackendOperations.ForEach;

    public override int Read(ObjectId id, out UnmanagedMemoryStream data, out ObjectType objectType)
    {
        // The outputs are set to null or default before returning because C# requires out
        // parameters to be assigned.
        data = null;
        objectType = default;
        return (int)ReturnCode.GIT_ENOTFOUND;
    }

    public override int ReadPrefix(
        string shortSha,
        out ObjectId oid,
        out UnmanagedMemoryStream data,
        out ObjectType objectType
    )
    {
        oid = null;
        data = null;
        objectType = default;
        return (int)ReturnCode.GIT_ENOTFOUND;
    }

    public override int ReadHeader(ObjectId id, out int length, out ObjectType objectType)
    {
        length = 0;
        objectType = default;
        return (int)ReturnCode.GIT_ENOTFOUND;
    }

    /// <summary>
    /// The stream is never read; every write fails with -1.
    /// </summary>
    public override int Write(ObjectId id, Stream dataStream, long length, ObjectType objectType) =>
        GitError;

    public override int ReadStream(ObjectId id, out OdbBackendStream stream)
    {
        stream = null;
        return (int)ReturnCode.GIT_ENOTFOUND;
    }

    public override int WriteStream(long length, ObjectType objectType, out OdbBackendStream stream)
    {
        stream = null;
        return GitError;
    }

    /// <summary>
    /// No id ever exists in this store.
    /// </summary>
    public override bool Exists(ObjectId id) => false;

    public override int ExistsPrefix(string shortSha, out ObjectId found)
    {
        found = null;
        return (int)ReturnCode.GIT_ENOTFOUND;
    }

    /// <summary>
    /// Returns GIT_OK without invoking the callback, so an enumeration sees an empty store.
    /// </summary>
    public override int ForEach(ForEachCallback callback) => (int)ReturnCode.GIT_OK;
}
