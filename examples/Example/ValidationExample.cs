/*
 * Builds three validation errors, one with no element numbers and two that list them, passes them
 * to ModelValidatorOutput and writes the resulting text to the console.
 */
using DynamoSimulation.Util;

namespace Example
{
    /// <summary>
    /// Part 001: turns validation errors of our making into messages.
    /// </summary>
    internal static class ValidationExample
    {
        public static void Run()
        {
            Console.WriteLine("== 001 validation messages ==");
            var errors = new List<ValidationError>
            {
                new ValidationError(ErrorCode.NoSupports),
                new ValidationError(ErrorCode.NoSectionOrMaterialInBar, [3, 7, 12]),
                new ValidationError(ErrorCode.NoLoadCaseInLoadRecord, [1])
            };
            Console.Write(new ModelValidatorOutput(errors).ToString());
        }
    }
}
