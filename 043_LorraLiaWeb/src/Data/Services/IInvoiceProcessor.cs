/*
 * Creates a payment invoice for a user from a price, currency, description, license type, duration
 * and return address. It also refreshes an existing invoice by its id. The user's geolocation is a
 * required input, and Id names the processor.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public interface IInvoiceProcessor
    {
        string Id { get; }
        
        Task<InvoiceRecord> CreateInvoice(
            [NotNull] ApplicationUser user,
            [NotNull] GeolocationInfo userGeolocation, 
            decimal price,
            [NotNull] string currency,
            [NotNull] string description,
            EyeLicenseType licenseType, 
            TimeSpan duration, 
            Uri returnUri);

        Task RefreshInvoice(string invoiceId);
    }
}
