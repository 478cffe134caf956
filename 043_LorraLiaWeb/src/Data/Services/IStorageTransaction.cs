/*
 * A disposable storage transaction whose pending work is either committed or rolled back
 * asynchronously.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public interface IStorageTransaction : IDisposable
    {
        Task Commit();

        Task Rollback();
    }
}
