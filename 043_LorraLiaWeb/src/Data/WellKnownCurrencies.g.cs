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
        public static readonly Guid User = new("4f642ac5-9440-413e-b43e-7c1ab97136a7");

        public static readonly Guid Game = new("8671a30d-f899-4ab1-b5e2-074b5ed89f20");

        public static readonly Guid Resolution = new("63abfb93-b31f-4caf-813f-b583d335a557");

        public static readonly Guid System = new("52c664c6-62b7-4e22-9037-f442e87992fd");

    }
}
