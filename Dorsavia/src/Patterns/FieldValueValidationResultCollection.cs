using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// Serialization class for sending multiple field validation result codes.
    /// </summary>
    [SerializableClass]
    public class FieldValueValidationResultCollection : List<FieldValueValidationResult>, IDukeSerializableObject
    {
        /// <summary>
        /// Returns true if any of the results in this collection were not validation successes. Otherwise returns false.
        /// </summary>
        /// <returns></returns>
        public bool HasErrors()
        {
            // An empty collection has no errors and returns false.
            bool hasErrors = false;
            foreach (FieldValueValidationResult fieldValueValidationResult in this)
            {
                // A result with a null or unrecognised code also counts as an error, since only an
                // exact Success passes.
                if (!fieldValueValidationResult.Success)
                {
                    hasErrors = true;
                    break;
                }
            }
            return hasErrors;
        }

        #region IDukeSerializableObject interface members
        /// <summary>
        /// Always null and setting does nothing, matching FieldValueValidationResult; the list has
        /// no identity of its own.
        /// </summary>
        public Guid? Id
        {
            get
            {
                return null;
            }
            set
            {
                //NOP
            }
        }

        public IDukeSerializableObject ParentObject
        {
            get
            {
                return null;
            }
            set
            {
                //NOP
            }
        }
        #endregion
    }
}
