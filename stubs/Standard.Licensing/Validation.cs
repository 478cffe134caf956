// Stand-in for Standard.Licensing's validation chain (the package is not served here): every
// assertion added to the chain runs in AssertValidLicense, which yields one failure per assertion
// that does not hold.
namespace Standard.Licensing.Validation;

public interface IValidationFailure
{
    string Message { get; set; }

    string HowToResolve { get; set; }
}

public class GeneralValidationFailure : IValidationFailure
{
    public string Message { get; set; }

    public string HowToResolve { get; set; }
}

public sealed class AssertValidationFailure : GeneralValidationFailure
{
    public AssertValidationFailure(string message)
    {
        Message = message;
    }
}

public sealed class LicenseExpiredValidationFailure : GeneralValidationFailure
{
}

public sealed class InvalidSignatureValidationFailure : GeneralValidationFailure
{
}

public interface IStartValidationChain
{
    IValidationChain AssertThat(Predicate<License> predicate, IValidationFailure failure);
}

public interface IValidationChain
{
    IStartValidationChain And();

    IEnumerable<IValidationFailure> AssertValidLicense();
}

public static class LicenseValidationChainExtensions
{
    public static IValidationChain ExpirationDate(this IStartValidationChain chain)
    {
        return chain.AssertThat(
            license => license.Expiration > DateTime.UtcNow,
            new LicenseExpiredValidationFailure { Message = "Licensing for this product has expired!", HowToResolve = "Please renew the license" });
    }

    public static IValidationChain Signature(this IStartValidationChain chain, string publicKey)
    {
        return chain.AssertThat(
            license => license.VerifySignature(publicKey),
            new InvalidSignatureValidationFailure { Message = "License signature validation error!", HowToResolve = "The license signature and data does not match" });
    }
}

internal sealed class ValidationChain : IStartValidationChain, IValidationChain
{
    private readonly License license;
    private readonly List<(Predicate<License> Predicate, IValidationFailure Failure)> assertions = new();

    public ValidationChain(License license)
    {
        this.license = license;
    }

    public IValidationChain AssertThat(Predicate<License> predicate, IValidationFailure failure)
    {
        assertions.Add((predicate, failure));
        return this;
    }

    public IStartValidationChain And() => this;

    public IEnumerable<IValidationFailure> AssertValidLicense()
    {
        if (license == null)
        {
            return [new GeneralValidationFailure { Message = "No license to validate" }];
        }

        return assertions.Where(x => !x.Predicate(license)).Select(x => x.Failure).ToArray();
    }
}
