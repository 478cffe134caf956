/*
 * Declares the asynchronous data-access contract for shares, share tags, usage records, licenses,
 * invoices and users. It combines the Entity Framework storage members (transactions, saving, the
 * raw context) with the user-manager operations, so one implementation serves both. Lookups take a
 * key, a name, a lookup-argument object or a LINQ expression filter.
 */
using System;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared.Sharing;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Identity;

namespace LorraLia.Web.Data.Services
{
    public interface IEyeStorage : IEntityFrameworkStorage, IUserManager<ApplicationUser>
    {
        Task<ModuleEncryptionRecord[]> FindEncryptionKeys([NotNull] string versionRaw);

        /// <summary>
        /// The filter is an expression tree rather than a compiled delegate, so an implementation
        /// can hand it to a queryable source instead of evaluating it in memory.
        /// </summary>
        Task<UsageRecord[]> FindUsageRecords([NotNull] Expression<Func<UsageRecord, bool>> filter);

        Task<ShareTagRecord[]> FindShareTags([NotNull] Expression<Func<ShareTagRecord, bool>> filter);

        Task<ShareRecord> FindShareRecord(FindShareRecordArgs args);

        Task<ShareRecord> GetShareRecord(FindShareRecordArgs args);

        Task<ApplicationUser> FindUserByName([CanBeNull] string userName);
        
        Task<ApplicationUser> FindUserById([CanBeNull] string userId);

        Task<ApplicationUser> GetUserByName([NotNull] string userName);
        
        /// <summary>
        /// Per its parameter name, the second argument may be either a password or its hash. The
        /// answer is only a yes/no result, with no detail on why a check failed.
        /// </summary>
        Task<bool> CheckPasswordSignIn(string userName, string passwordOrHash);
        
        Task<ShareRecord> AddOrUpdateShareRecord(ShareRecord record);

        Task AddOrUpdateSharePackConfig(SharePackConfigRecord record);

        Task UpdateUsageRecord(UpdateUsageRecordArgs record);

        Task DeleteShareRecordById(AuraShareId shareId);
        
        Task<UserLicenseRecord[]> FindLicenses([NotNull] string userName);

        Task<UserLicenseRecord> FindLicenseById([NotNull] string licenseKey);

        Task<UserLicenseRecord> ActivateLicenseForUser([NotNull] string userName, Guid licenseId);
        
        /// <summary>
        /// The count and the template record arrive separately, so one call can produce several
        /// license records from the same template.
        /// </summary>
        Task<UserLicenseRecord[]> AddLicenses(int count, [NotNull] UserLicenseRecord newLicense);

        Task<UserLicenseRecord> AddLicense([NotNull] UserLicenseRecord license);

        Task<InvoiceRecord[]> FindInvoices([NotNull] Expression<Func<InvoiceRecord, bool>> filter);

        /// <summary>
        /// Takes no filter, so the implementation alone decides which invoices count as unfinished.
        /// </summary>
        Task<InvoiceRecord[]> FindUnfinishedInvoices();

        Task<InvoiceRecord> GetInvoiceById(string paymentId);
        
        Task<InvoiceRecord> UpdateInvoice(InvoiceRecord invoiceRecord);

        Task<InvoiceRecord> AddInvoice(InvoiceRecord invoiceRecord);
    }
}
