// Stand-in for Enterprise Library 5's Validation block (Microsoft.Practices.EnterpriseLibrary.Validation):
// the results of one validation run, and one broken rule.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid => results.Count == 0;

        public void AddResult(ValidationResult validationResult)
        {
            results.Add(validationResult);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key)
        {
            Message = message;
            Target = target;
            Key = key;
        }

        /// <summary>What is wrong.</summary>
        public string Message { get; }

        /// <summary>The object that holds the wrong value.</summary>
        public object Target { get; }

        /// <summary>The name of the member that holds the wrong value.</summary>
        public string Key { get; }
    }
}
