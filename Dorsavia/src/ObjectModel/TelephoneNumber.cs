using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel
{
    /// <summary>
    /// Model class for telephone numbers.
    /// </summary>
    [SerializableClass]
    public class TelephoneNumber : ContactDetailObject
    {
        //Constants for telephone types
        /// <summary>
        /// Work telephone number type. Value: 0x00.
        /// </summary>
        public const int NumberTypeWork = 0x00;

        /// <summary>
        /// Home telephone number type. Value: 0x01.
        /// </summary>
        public const int NumberTypeHome = 0x01;

        /// <summary>
        /// Voice telephone number type. Value: 0x02.
        /// </summary>
        public const int NumberTypeVoice = 0x02;

        /// <summary>
        /// Facsimile (fax) telephone number type. Value: 0x03.
        /// </summary>
        public const int NumberTypeFax = 0x03;

        /// <summary>
        /// Mobile telephone number type. Value: 0x04.
        /// </summary>
        public const int NumberTypeMobile = 0x04;

        /// <summary>
        /// Pager telephone number type. Value: 0x05.
        /// </summary>
        public const int NumberTypePager = 0x05;

        /// <summary>
        /// Modem telephone number type. Value: 0x06.
        /// </summary>
        public const int NumberTypeModem = 0x06;

        /// <summary>
        /// ISDN telephone number type. Value: 0x07.
        /// </summary>
        public const int NumberTypeIsdn = 0x07;

        /// <summary>
        /// Video telephone number type. Value: 0x08.
        /// </summary>
        public const int NumberTypeVideo = 0x08;

        /// <summary>
        /// Landline telephone number type. Value: 0x09.
        /// </summary>
        public const int NumberTypeLandline = 0x09;

        /// <summary>
        /// Represents 'value'field name in metadata.
        /// </summary>
        public const string FieldNameForValue = "value";

        /// <summary>
        /// Maximum length of the 'value' field in DBMS (64).
        /// </summary>
        public const int FieldLengthForValue = 64;

        /// <summary>
        /// Represents 'type'field name in metadata.
        /// </summary>
        public const string FieldNameForType = "type";
        
        // Field values
        private Guid? _telephoneNumberId;
        /// <summary>
        /// The value is bounded to FieldLengthForValue (64) characters by the serialization
        /// metadata; the setter itself does not check length.
        /// </summary>
        [SerializableField("value", FieldLengthForValue)]
        private string _value;
        /// <summary>
        /// Defaults to 0, which is NumberTypeWork, when never set.
        /// </summary>
        [SerializableField("type")]
        private int _type;

        #region Constructors
        /// <summary>
        /// Constructs a new TelephoneNumber object with a random ID.
        /// </summary>
        public TelephoneNumber()
            : this(Guid.NewGuid())
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with a random ID.
        /// </summary>
        public TelephoneNumber(string telephoneNumber)
            : this(Guid.NewGuid(), telephoneNumber)
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with the specified (id).
        /// </summary>
        public TelephoneNumber(Guid id)
            : this(id, null)
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with a random ID.
        /// </summary>
        public TelephoneNumber(string telephoneNumber, Guid? contactDetailsId)
            : this(Guid.NewGuid(), telephoneNumber, contactDetailsId)
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with the given inputs.
        /// </summary>
        public TelephoneNumber(Guid id, string telephoneNumber)
            : this(id, telephoneNumber, null, null)
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with the given inputs.
        /// </summary>
        public TelephoneNumber(Guid id, string telephoneNumber, Guid? contactDetailsId)
            : this(id, telephoneNumber, null, contactDetailsId)
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new TelephoneNumber object with the given inputs.
        /// </summary>
        public TelephoneNumber(Guid id, string telephoneNumber, bool? isPreferred, Guid? contactDetailsId)
            :base(contactDetailsId, isPreferred)
        {
            // Only the number's own id and value are stored here; the contact details id and
            // preferred flag go to the base class.
            _telephoneNumberId = id;
            _value = telephoneNumber;
        }
        #endregion

        #region ObjectModel.TelephoneNumber properties and methods

        /// <summary>
        /// Represents the value (eg. phone number).
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Specifies the telephone number type. Must be one of the ObjectModel.TelephoneNumber.NumberType* constants.
        /// </summary>
        public int TelephoneNumberType
        {
            get
            {
                return _type;
            }
            // No range check, so any int is accepted even though only the NumberType* constants 0
            // to 9 are defined.
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the telephone number ID.
        /// </summary>
        public Guid? TelephoneNumberId
        {
            get
            {
                return _telephoneNumberId;
            }
            set
            {
                _telephoneNumberId = value;
            }
        }
        #endregion

        #region LANNELIO interface required methods and properties
        /// <summary>
        /// Id and TelephoneNumberId share one field, so setting either changes both.
        /// </summary>
        public override Guid? Id
        {
            get
            {
                return _telephoneNumberId;
            }
            set
            {
                _telephoneNumberId = value;
            }
        }
        #endregion
    }
}
