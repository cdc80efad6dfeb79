using System;

using Dorsavia.ObjectModel;
using Dorsavia.Types;

namespace Dorsavia.Ecom.ObjectModel
{
    /// <summary>
    /// <para>SellableItem is an object that represents an item that can be sold (either alone, or as part of other SellableItems).
    /// The SellableItem defines how much the item costs, as well as the product identifier for the item.</para>
    /// <para>In its basic form, SellableItems represent a product that is A) a subscription-based licence, or B) a package of licences. For both types, model
    /// is the same, but form of #ValidForDays (2., always absolute) and #SubscriptionLength give way so that
    /// licence A) is defined with a #SubscriptionLength, and #ValidForDays set to null, and licence B) is defined with a #ValidForDays defined.</para>
    /// <para>However, SellableItem is a more general entity, and can represent other types of items, too. For example, default
    /// #SubscriptionLengthUnit and #TrialLimitUnit may be extended with months, years, or some other values, and basically
    /// anything that can be described as number-period combination can be represented.
    /// On a higher level, SellableItem may also represent promotional items and pricelist-independent price lines. The former is achieved
    /// by defining the item's price to be negative, representing the amount by which the price is reduced if the promotion is good.</para>
    /// <para>SellableItem is a master entity for the e-commerce system: it has 1-N links to #Price and #Discount entities. This means that the SellableItem
    /// may have multiple prices, and multiple discounts. Each #Price is linked to a #Pricelist, so one SellableItem may have different prices in differenet pricelists.
    /// This enables seasonal pricing, sale pricing, and other pricelist-specific values without having to store multiple copies of the same SellableItem object.
    /// #Discount object defines a rule that when applied calculates a new price for the SellableItem. #Pricelist, #Price, #Discount and other
    /// ecom entities are used to calculate the #Purchase entity.</para>
    /// </summary>
    /// ----------------------------------------------------------------------------------
    [SerializableClass]
    public class SellableItem : DorsaviaObject
    {
        /// <summary>
        /// The name of the field that stores #Title.
        /// </summary>
        public const string FieldNameTitle = "title";

        /// <summary>
        /// The length limit for the content of the field that stores #Title.
        /// </summary>
        public const int FieldLengthTitle = 256;

        /// <summary>
        /// The name of the field that stores #Description.
        /// </summary>
        public const string FieldNameDescription = "description";

        /// <summary>
        /// The length limit for the content of the field that stores #Description.
        /// </summary>
        public const int FieldLengthDescription = 2048;


        /// <summary>
        /// The name of the field that stores #ProductIdentifier.
        /// </summary>
        public const string FieldNameProductIdentifier = "productIdentifier";

        /// <summary>
        /// The length limit for the content of the field that stores #ProductIdentifier.
        /// </summary>
        public const int FieldLenghtProductIdentifier = 256;

        ///<summary>
        /// The name of the field that stores #CanSellAlone.
        /// </summary>
        public const string FieldNameCanSellAlone = "canSellAlone";

        /// <summary>
        /// The name of the field that stores #SellableFrom.
        /// </summary>
        public const string FieldNameSellableFrom = "sellableFrom";

        /// <summary>
        /// The name of the field that stores #SellableUntil.
        /// </summary>
        public const string FieldNameSellableUntil = "sellableUntil";

        ///////////////////////////////////////////
        // Subscription prcing and length
        ///////////////////////////////////////////

        /// <summary>
        /// The name of the field that stores #SubscriptionLength.
        /// </summary>
        public const string FieldNameSubscriptionLength = "subscriptionLength";

        /// <summary>
        /// The name of the field that stores #SubscriptionLengthUnit.
        /// </summary>
        public const string FieldNameSubscriptionLengthUnit = "subscriptionLengthUnit";

        /// <summary>
        /// The length limit for the content of the field that stores #SubscriptionLengthUnit.
        /// </summary>
        public const int FieldLengthSubscriptionLengthUnit = 16;

        /////////////////////////
        // Relations
        /////////////////////////
        /// <summary>
        /// The name of the one-to-many relation that describes objects that are linked to this one
        /// by #Price entities.
        /// </summary>
        public const string RelationNamePrices = "prices";

        /// <summary>
        /// The name of the one-to-many relation that describes objects that are linked to this one
        /// by #Discount entities.
        /// </summary>
        public const string RelationNameDiscounts = "discounts";

        /// <summary>
        /// The name of the one-to-many relation that describes objects that are linked to this one
        /// by #SellableItemLink entities (nested to this SellableItem).
        /// </summary>
        public const string RelationNameNestedSellableItems = "nestedSellableItems";

        /// <summary>
        /// Id is backed by this field rather than by the base class, and it carries no
        /// serializable-field attribute.
        /// </summary>
        private Guid? _sellableItemId;

        /// <summary>
        /// The second attribute argument is the length limit that the field name constant pairs
        /// with.
        /// </summary>
        [SerializableField(FieldNameTitle, FieldLengthTitle)]
        private string _title;

        [SerializableField(FieldNameDescription, FieldLengthDescription)]
        private string _description;

        [SerializableField(FieldNameProductIdentifier, FieldLenghtProductIdentifier)]
        private string _productIdentifier;

        /// <summary>
        /// A plain bool, so an unset value reads as false rather than unknown.
        /// </summary>
        [SerializableField(FieldNameCanSellAlone)]
        private bool _canSellAlone;

        [SerializableField(FieldNameSellableFrom)]
        private DateTime? _sellableFrom;

        [SerializableField(FieldNameSellableUntil)]
        private DateTime? _sellableUntil;

        /////////////////////////
        // Subscription details.
        /////////////////////////
        [SerializableField(FieldNameSubscriptionLength)]
        private long _subscriptionLength;

        [SerializableField(FieldNameSubscriptionLengthUnit, FieldLengthSubscriptionLengthUnit)]
        private string _subscriptionLengthUnit;

        /// <summary>
        /// Constructs a new instance of SellableItem and sets the id to be a newly generated unique id.
        /// </summary>
        public SellableItem(): this(Guid.NewGuid())
        { 
        }

        /// <summary>
        /// Constructs a new instance of SellableItem with the given id.
        /// </summary>
        /// <param name="sellableItemId">The id of the new SellableItem.</param>
        public SellableItem(Guid? sellableItemId)
            : base()
        { 
            // Passing null is allowed and leaves Id unset. Only the parameterless constructor
            // generates a new id.
            _sellableItemId = sellableItemId;
        }

        /// <summary>
        /// See #DukeBindableObject.Id.
        /// </summary>
        public override Guid? Id
        {
            get { return _sellableItemId; }
            set { _sellableItemId = value; }
        }

        /// <summary>
        /// Time period unit of #SubscriptionLength.
        /// </summary>
        public string SubscriptionLengthUnit
        {
            get { return _subscriptionLengthUnit; }
            set { _subscriptionLengthUnit = value; }
        }

        /// <summary>
        /// Subscription length in the time unit #SubscriptionLengthUnit.
        /// </summary>
        public long SubscriptionLength
        {
            get { return _subscriptionLength; }
            set { _subscriptionLength = value; }
        }

        /// <summary>
        /// If defined, SellableItem is available for purchase only until this absolute date & time point (null is unlimited):
        /// once this time point is reached, the item can not be ordered, but the previous purchases keep their value.
        /// </summary>
        public DateTime? SellableUntil
        {
            get { return _sellableUntil; }
            set { _sellableUntil = value; }
        }

        /// <summary>
        /// If defined, SellableItem is not available for purchase before this absolute date & time point (null is unlimited):
        /// during period when #SellableFrom is defined, the item can not be ordered.
        /// </summary>
        public DateTime? SellableFrom
        {
            get { return _sellableFrom; }
            set { _sellableFrom = value; }
        }

        //////////////////////////////////////////////////////////

        /// <summary>
        /// True, if this item can be sold alone; in other terms, this item can be ordered without also ordering
        /// other items towards the shopping cart.
        /// </summary>
        public bool CanSellAlone
        {
            get { return _canSellAlone; }
            set { _canSellAlone = value; }
        }

        /// <summary>
        /// Product identifier is an identifier that can be used to track the SellableItem in external systems (like ERP). Eg.
        /// product identifier may define a SKI (Stock-Keeping Item).
        /// </summary>
        public string ProductIdentifier
        {
            get { return _productIdentifier; }
            set { _productIdentifier = value; }
        }

        /// <summary>
        /// Description of the item.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Name of the item.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
    }

}
