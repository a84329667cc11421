// Stand-in for Enterprise Library 5's Validation block
// (Microsoft.Practices.EnterpriseLibrary.Validation.Validators): the validators that check a value by
// a data annotation (ValidationAttribute) and that hand a property's value to its validators.
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public class ValidationAttributeValidator : Validator
    {
        private readonly ValidationAttribute attribute;
        private readonly string displayName;

        public ValidationAttributeValidator(ValidationAttribute attribute, string displayName = null)
        {
            this.attribute = attribute;
            this.displayName = displayName;
        }

        protected internal override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            var context = new ValidationContext(currentTarget ?? objectToValidate ?? new object())
            {
                MemberName = key,
                DisplayName = displayName ?? key ?? attribute.GetType().Name
            };
            var result = attribute.GetValidationResult(objectToValidate, context);
            if (result != System.ComponentModel.DataAnnotations.ValidationResult.Success)
            {
                validationResults.AddResult(new ValidationResult(result.ErrorMessage, currentTarget, key));
            }
        }
    }

    /// <summary>Reads a property of the validated object and validates its value, keyed by the
    /// property's name.</summary>
    internal sealed class PropertyValueValidator : Validator
    {
        private readonly PropertyInfo property;
        private readonly Validator valueValidator;

        public PropertyValueValidator(PropertyInfo property, Validator valueValidator)
        {
            this.property = property;
            this.valueValidator = valueValidator;
        }

        protected internal override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (objectToValidate == null) return;
            valueValidator.DoValidate(property.GetValue(objectToValidate), objectToValidate, property.Name, validationResults);
        }
    }
}
