namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Holds eight static read-only strings with no initialiser shown here, so each is null unless
    /// set elsewhere.
    /// </summary>
    public static class LicenseExtensions
    {
        public static readonly string ConfigValue1;
        public static readonly string ConfigValue2;
        public static readonly string ConfigValue3;
        public static readonly string ConfigValue4;
        public static readonly string ConfigValue5;
        public static readonly string ConfigValue6;
        public static readonly string ConfigValue7;
        public static readonly string ConfigValue8;
    }
}
