/*
 * Turns a reference object attribute into display text, both as a WPF value converter and as an
 * IAttributeToStringConverter service. The imported IAttributeConverter parts are tried in
 * enumeration order. The first that accepts the attribute formats it with a two-decimal pattern
 * under the invariant culture. If none accepts it, the raw value's ToString is used, or an empty
 * string for a null value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.WPF.Converters;

namespace Tekla.Reviewer.UserInterface.Converters
{
	[Export(typeof(IAttributeToStringConverter))]
	[Export(typeof(ConvertAttributeToString))]
	public class ConvertAttributeToString : ValueConverter<ReferenceObjectAttribute, string>, IAttributeToStringConverter
	{
	    public override string Convert(ReferenceObjectAttribute value, object parameter, CultureInfo culture)
		{
			return ToString(value);
		}

        [ImportMany(typeof(IAttributeConverter))]
        public IEnumerable<IAttributeConverter> Converters { private get; set; }

	    public string ToString(ReferenceObjectAttribute attribute)
        {
            foreach (var converter in Converters)
            {
                if (converter.CanConvert(attribute))
                {
                    return converter.ToString(attribute, "0.00", CultureInfo.InvariantCulture);
                }
            }

            return (attribute.Value == null ? string.Empty : attribute.Value.ToString());
        }
	}
}
