namespace Dorsavia.Patterns
{
    /// <summary>
    /// This class contains constants for possible field value validation results.
    /// </summary>
    public sealed class FieldValueValidationResultCode
    {
        /// <summary>
        /// Same text as OperationResult.ResultCodeSuccess; FieldValueValidationResult.Success
        /// compares against this value.
        /// </summary>
        public const string Success = "Success";

        public const string UnknownError = "UnknownError";

        public const string Required = "Required";

        public const string Reserved = "Reserved";

        public const string Taken = "Taken";

        public const string InvalidCharacters = "InvalidCharacters";
        
        public const string InvalidFormat = "InvalidFormat";

        public const string Invalid = "Invalid";

        //Default instantiation not allowed
        private FieldValueValidationResultCode()
        {
            //NOP
        }
    }
}
