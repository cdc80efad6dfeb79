/*
 * Carries the outcome of checking one field value as a result code, a display message and
 * technical detail. All constructors chain to the three-argument one, and any argument left out
 * stays null. `Success` is derived from the code alone. The identity members required by
 * `IDukeSerializableObject` always return null and discard assignments.
 */
using SF = Dorsavia.Types.SerializableFieldAttribute;
using System;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// Serialization class for sending result of afield value validation.
    /// </summary>
    [SerializableClass]
    public class FieldValueValidationResult : IDukeSerializableObject
    {
        #region Serializable fields
        [SF("validationResultCode", 64)]
        private string _validationResultCode;

        [SF("errorMessage", 512)]
        private string _errorMessage;

        [SF("errorTechnical", 2048)]
        private string _errorTechnical;

        /// <summary>
        /// Leaves the code null, so `Success` is false until a code is set.
        /// </summary>
        public FieldValueValidationResult() : this(null)
        {
            //NOP
        }

        public FieldValueValidationResult(string resultCode) : this(resultCode, null)
        {
            //NOP
        }

        public FieldValueValidationResult(string resultCode, string errorMessage) : this(resultCode, errorMessage, null)
        {
            //NOP
        }

        public FieldValueValidationResult(string resultCode, string errorMessage, string errorTechnical)
        {
            _validationResultCode = resultCode;
            _errorMessage = errorMessage;
            _errorTechnical = errorTechnical;
        }
        #endregion

        public string ValidationResultCode 
        {
            get 
            {
                return _validationResultCode;
            }
            set 
            {
                _validationResultCode = value;
            }
        }

        public string ErrorMessage 
        {
            get 
            {
                return _errorMessage;
            }
            set 
            {
                _errorMessage = value;
            }
        }

        public string ErrorTechnical 
        {
            get 
            {
                return _errorTechnical;
            }
            set 
            {
                _errorTechnical = value;
            }
        }

        /// <summary>
        /// The comparison is ordinal and case sensitive, so "success" or a null code gives false.
        /// Only the exact `FieldValueValidationResultCode.Success` text gives true.
        /// </summary>
        public bool Success 
        {
            get 
            {
                return FieldValueValidationResultCode.Success.Equals(
                    _validationResultCode, 
                    System.StringComparison.Ordinal
                );
            }
        }

        #region IDukeSerializableObject interface members
        /// <summary>
        /// Always null because the setter discards its value, so an instance carries no identity of
        /// its own.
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

        /// <summary>
        /// Like `Id`, this never keeps a parent, so results cannot link back to a containing
        /// object.
        /// </summary>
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
