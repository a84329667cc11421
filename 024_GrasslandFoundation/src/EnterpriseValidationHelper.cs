using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System;

namespace Grassland.Foundation
{
    public class EnterpriseValidationHelper
    {
        /// <summary>
        /// Gets the validation.
        /// </summary>
        /// <param name="objectToValidate">Object to validate</param>
        /// <param name="columnName">The column name.</param>
        /// <returns></returns>
        public static String GetValidation(Object objectToValidate, String columnName)
        {
            // All validators for the object's type are run, and only the results whose Key equals
            // columnName are kept, matched with case sensitivity.
            var validationResults =
                EnterpriseLibraryContainer.Current.GetInstance<Microsoft.Practices.EnterpriseLibrary.Validation.ValidatorFactory>()
                                            .CreateValidator(objectToValidate.GetType())
                                            .Validate(objectToValidate).Where(x => x.Key == columnName).Select(x => x.Message).ToList();

            //did we have a validation error?
            if (validationResults.Count > 0)
            {
                //aggregate the errors
                String error = String.Empty;
                // Messages are joined with no separator, so two messages come back as one run-on
                // string.
                validationResults.ForEach(x => error += x);

                //return the error back the WCF call.
               return error;
            }
           
            // An empty string means the column passed validation.
            return String.Empty;
        }


    }
}
