/*
 * Abstracts an Entity Framework–backed store. Callers can open a transaction, save pending changes
 * asynchronously, or reach the raw context directly when they need it.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Unity;

namespace LorraLia.Web.Data.Services
{
    public interface IEntityFrameworkStorage : IDisposable
    {
        Task<IStorageTransaction> BeginTransaction();

        Task SaveChangesAsync();
        
        /// <summary>
        /// WARNING! Use with care!
        /// </summary>
        [NotNull] ApplicationDbContext Context { get; }
    }
}
