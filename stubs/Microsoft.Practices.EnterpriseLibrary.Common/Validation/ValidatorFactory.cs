// Stand-in for Enterprise Library 5's Validation block
// (Microsoft.Practices.EnterpriseLibrary.Validation.ValidatorFactory): builds, once per type, a
// validator that checks every public property by the data annotations
// (System.ComponentModel.DataAnnotations.ValidationAttribute: Required, MaxLength, StringLength, ...)
// it carries, inherited ones included.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidatorFactory
    {
        private readonly ConcurrentDictionary<Type, Validator> validators = new ConcurrentDictionary<Type, Validator>();

        public Validator CreateValidator(Type targetType)
        {
            return validators.GetOrAdd(targetType, Build);
        }

        public Validator<T> CreateValidator<T>()
        {
            return new TypedValidator<T>(CreateValidator(typeof(T)));
        }

        private static Validator Build(Type targetType)
        {
            var properties = targetType
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.GetIndexParameters().Length == 0 && x.GetGetMethod() != null)
                // A property redeclared with "new" is checked once, as the most derived type has it.
                .GroupBy(x => x.Name)
                .Select(g => g.OrderByDescending(x => Depth(x.DeclaringType)).First());

            var composite = new AndCompositeValidator();
            foreach (var property in properties)
            {
                var attributes = Attribute.GetCustomAttributes(property, typeof(ValidationAttribute), true).Cast<ValidationAttribute>().ToList();
                if (attributes.Count == 0) continue;
                var displayName = property.GetCustomAttribute<DisplayAttribute>(true)?.GetName()
                    ?? property.GetCustomAttribute<DisplayNameAttribute>(true)?.DisplayName;
                var valueValidator = new AndCompositeValidator(attributes.Select(x => (Validator)new ValidationAttributeValidator(x, displayName)).ToArray());
                composite.Add(new PropertyValueValidator(property, valueValidator));
            }
            return composite;
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (; type != null; type = type.BaseType) depth++;
            return depth;
        }
    }
}
