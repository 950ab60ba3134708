using System.Collections.Generic;
using System.Text;
using DynamoSimulation.Properties;

namespace DynamoSimulation.Util
{
    /// <summary>
    /// Converting ErrorCode, which is returned by ModelValidator.Validate method, into error message.
    /// </summary>
    internal class ModelValidatorOutput
    { 
        private IEnumerable<ValidationError> errors
        {
            get;
            set;
        }
        
        private StringBuilder output = new StringBuilder();

        private ModelValidatorOutput()
        {
        }

        /// <summary>
        /// Create ModelValidatorOutput from an array of ErrorCode
        /// </summary>
        /// <param name="validationErrors">an array of error code returned from ModelValidator.Validate</param>
        public ModelValidatorOutput(IEnumerable<ValidationError> validationErrors)
        {
            errors = validationErrors;
            // All text is built once here, so later changes to the passed sequence are not
            // reflected in ToString.
            Create();
        }

        /// <summary>
        /// Create string
        /// </summary>
        private void Create()
        {
            // A code with no entry here makes the indexer throw KeyNotFoundException, so every
            // ErrorCode that validation can return needs a message.
            Dictionary<ErrorCode, string> errorMessageDict = new Dictionary<ErrorCode, string> {
                {ErrorCode.NoBarOrPanel, Resources.Error0034},
                {ErrorCode.NoLoad, Resources.Error0035},
                {ErrorCode.NoLoadCase, Resources.Error0036},
                {ErrorCode.NoLoadCaseInLoadRecord, Resources.Error0037},
                {ErrorCode.NoSupports, Resources.Error0038},
                {ErrorCode.NoSectionOrMaterialInBar, Resources.Error0039}
            };

            // One line per error, in input order; an empty sequence yields an empty string.
            foreach (ValidationError error in errors)
            {
                if (error.ElementIds.Count != 0)
                {
                    // Each message is used as a format string whose first placeholder gets the ids
                    // joined by commas with no spaces, e.g. ids 3, 7 and 12 give "3,7,12".
                    output.AppendLine(string.Format(errorMessageDict[error.Code], string.Join(",", error.ElementIds)));
                }
                else
                {
                    output.AppendLine(errorMessageDict[error.Code]);
                }
            }
        }

        /// <summary>
        /// Output error message
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return output.ToString();
        }
    }
}
