namespace LorraLia.Shared.Scaffolding
{
    public static partial class LicenseExtensions
    {
        /// <summary>
        /// Attribute holding the JSON of the user's sublicensed shares (UserSublicensesProperties).
        /// </summary>
        public static readonly string ShareSublicensedAuraAttributeKey = nameof(ShareSublicensedAuraAttributeKey);

        /// <summary>
        /// Sublicense type of a licence that carries none.
        /// </summary>
        public static readonly string SublicenseTypeNone = "None";
    }
}
