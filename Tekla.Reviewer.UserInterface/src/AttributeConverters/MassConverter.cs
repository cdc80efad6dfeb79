/*
 * Formats mass attribute values in the unit and number format chosen in the imported
 * QuantityUnitSettings. It is exported through MEF as one IAttributeConverter among others.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.Quantities;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.ViewModel.Settings;

namespace Tekla.Reviewer.UserInterface.AttributeConverters
{
    [Export(typeof(IAttributeConverter))]
    public class MassConverter : IAttributeConverter
    {
        [Import(typeof(QuantityUnitSettings))]
        public QuantityUnitSettings Settings { private get; set; }

        public bool CanConvert(ReferenceObjectAttribute attribute)
        {
            return attribute.Value is MassMeasure;
        }

        /// <summary>
        /// Call only when CanConvert is true, or the cast to MassMeasure throws. Settings must
        /// already be imported.
        /// </summary>
        public string ToString(ReferenceObjectAttribute attribute, string format, IFormatProvider formatProvider)
        {
            return new Mass((double)(MassMeasure)attribute.Value).ToString(Settings.MassUnit, Settings.MassUnitFormat.FormatString, formatProvider);
        }
    }
}
