// Stand-in for Portable.Licensing.Validation: the chain of licence checks. The signature check
// fails for every licence: this stand-in holds no way to verify a signature (no key exists here
// and none is made), so no licence, setting, date or class can pass it.
using System.Collections.Generic;

namespace Portable.Licensing.Validation
{
    public interface IStartValidationChain
    {
    }

    public interface IValidationChain
    {
        /// <summary>Runs the checks; an empty result means the licence is valid.</summary>
        IEnumerable<IValidationFailure> AssertValidLicense();
    }

    public interface IValidationFailure
    {
        string Message { get; }
    }

    public static class LicenseValidationExtensions
    {
        /// <summary>Adds the check that the licence was signed with the key matching publicKey.</summary>
        public static IValidationChain Signature(this IStartValidationChain validationChain, string publicKey)
        {
            var chain = (ValidationChain)validationChain;
            chain.Failures.Add(new ValidationFailure("The licence's signature cannot be verified."));
            return chain;
        }
    }

    internal sealed class ValidationChain : IStartValidationChain, IValidationChain
    {
        public List<IValidationFailure> Failures { get; } = new List<IValidationFailure>();

        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            return Failures;
        }
    }

    internal sealed class ValidationFailure : IValidationFailure
    {
        public ValidationFailure(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
