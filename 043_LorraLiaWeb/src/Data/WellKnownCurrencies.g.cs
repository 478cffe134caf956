using System;

namespace LorraLia.Web.Data
{
    // Do not modify, file is automatically generated
    public sealed class WellKnownCurrencies
    {
        public const string RUB = "RUB";

        public const string USD = "USD";

        public const string BTC = "BTC";

        public const string ETH = "ETH";
    }
    
    public sealed class WellKnownRoles
    {
        public const string Admin = "admin";
    }
    
    public enum InvoiceStatus
    {
        None = 0,
        AwaitingForPayment = 1,
        Processing = 2,
        Cancelled = 3,
        Succeeded = 4
    }

    public enum ShareRecordListingStatus
    {
        Unlisted = 0,
        Public = 1
    }

    public enum ShareRecordPrivacyStatus
    {
        Visible = 0,
        Private = 1
    }

    public static class WellKnownShareTags
    {
        public static readonly Guid Featured;

        public static readonly Guid License;
    }

    public static class WellKnownShareTagCategories
    {
        public static readonly Guid User;

        public static readonly Guid Game;

        public static readonly Guid Resolution;

        public static readonly Guid System;

    }
}
