/*
 * An operation result extended with a live map, keyed by string, to validation result collections.
 * Callers fill the map through the getter, and HasErrors sums it up.
 */
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// An operation result that also carries validation results per field.
    /// </summary>
    [SerializableClass]
    public class FieldValidatingOperationResult : OperationResult, IFieldValidationResults
    {
        /// <summary>
        /// This field is not marked [SerializableField], so DukeXmlSerializer does not write these
        /// results.
        /// </summary>
        private readonly IDictionary<string, FieldValueValidationResultCollection> _fieldValidationResults =
            new Dictionary<string, FieldValueValidationResultCollection>();

        public FieldValidatingOperationResult()
        {
        }

        public FieldValidatingOperationResult(string resultCode)
            : base(resultCode)
        {
        }

        public FieldValidatingOperationResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        public IDictionary<string, FieldValueValidationResultCollection> FieldValidationResults
        {
            get { return _fieldValidationResults; }
        }

        public bool HasErrors()
        {
            // Returns true as soon as one collection reports errors. Null collections are skipped,
            // and an empty map gives false.
            foreach (FieldValueValidationResultCollection results in _fieldValidationResults.Values)
            {
                if (results != null && results.HasErrors())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
