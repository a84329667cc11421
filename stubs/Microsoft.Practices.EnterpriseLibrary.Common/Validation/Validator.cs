// Stand-in for Enterprise Library 5's Validation block (Microsoft.Practices.EnterpriseLibrary.Validation):
// the validator base classes; ValidatorFactory builds them for a type.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public abstract class Validator
    {
        /// <summary>Validates the object; an empty result means it is valid.</summary>
        public ValidationResults Validate(object target)
        {
            var results = new ValidationResults();
            DoValidate(target, target, null, results);
            return results;
        }

        /// <summary>Adds a result for each rule that objectToValidate breaks. currentTarget is the
        /// object that holds it and key the member it came from.</summary>
        protected internal abstract void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults);
    }

    public abstract class Validator<T> : Validator
    {
        public ValidationResults Validate(T target)
        {
            return Validate((object)target);
        }
    }

    /// <summary>The typed face of a validator built for typeof(T).</summary>
    internal sealed class TypedValidator<T> : Validator<T>
    {
        private readonly Validator inner;

        public TypedValidator(Validator inner)
        {
            this.inner = inner;
        }

        protected internal override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            inner.DoValidate(objectToValidate, currentTarget, key, validationResults);
        }
    }
}
