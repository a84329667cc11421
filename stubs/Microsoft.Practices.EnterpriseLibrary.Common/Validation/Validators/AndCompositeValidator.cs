// Stand-in for Enterprise Library 5's Validation block
// (Microsoft.Practices.EnterpriseLibrary.Validation.Validators): a validator that runs all of its
// validators and collects every result.
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public class AndCompositeValidator : Validator
    {
        private readonly List<Validator> validators;

        public AndCompositeValidator(params Validator[] validators)
        {
            this.validators = new List<Validator>(validators);
        }

        internal void Add(Validator validator)
        {
            validators.Add(validator);
        }

        protected internal override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            foreach (var validator in validators)
            {
                validator.DoValidate(objectToValidate, currentTarget, key, validationResults);
            }
        }
    }
}
