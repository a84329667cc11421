// Stand-in for Enterprise Library 5's Exception Handling block
// (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionHandlingException): thrown when a
// policy is not configured or one of its handlers fails.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    [Serializable]
    public class ExceptionHandlingException : Exception
    {
        public ExceptionHandlingException(string message) : base(message)
        {
        }

        public ExceptionHandlingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
