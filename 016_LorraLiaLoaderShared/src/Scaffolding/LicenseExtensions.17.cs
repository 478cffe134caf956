using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding;

[Localizable(false)]
[PublicAPI]
public static class LicenseExtensions
{
    /// <summary>
    /// Readonly, so these can be assigned only by an initializer or a static constructor. Each
    /// holds one license setting field name, and the issuing and validating sides must agree on it.
    /// </summary>
    public static readonly string ConfigValue1;
    public static readonly string ConfigValue2;
    public static readonly string ConfigValue3;
    public static readonly string ConfigValue4;
    public static readonly string ConfigValue5;
    public static readonly string ConfigValue6;
    public static readonly string ConfigValue7;
    public static readonly string ConfigValue8;
}
