using System.Collections.Generic;

namespace DynamoSimulation.Util
{
    /// <summary>
    /// What model validation can find wrong; ModelValidatorOutput gives each a message.
    /// </summary>
    public enum ErrorCode
    {
        NoBarOrPanel,
        NoLoad,
        NoLoadCase,
        NoLoadCaseInLoadRecord,
        NoSupports,
        NoSectionOrMaterialInBar
    }

    /// <summary>
    /// One validation error: its code and the ids of the elements it is about (empty for the whole model).
    /// </summary>
    public class ValidationError
    {
        public ValidationError(ErrorCode code, List<int> elementIds = null)
        {
            Code = code;
            ElementIds = elementIds ?? new List<int>();
        }

        public ErrorCode Code { get; set; }

        public List<int> ElementIds { get; set; }
    }
}
