/*
 * Finds, gets, adds or updates share records through lookup arguments, and replaces a share's pack
 * configuration, which is supplied as a JSON string.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public interface IShareManager
    {
        Task<ShareRecord> FindAsync(FindShareRecordArgs findArgs);

        Task<ShareRecord> GetAsync(FindShareRecordArgs findArgs);

        Task<ShareRecord> AddOrUpdate(ShareRecord data);

        Task UpdatePackConfig(FindShareRecordArgs findArgs, string packConfigJson);
    }
}
