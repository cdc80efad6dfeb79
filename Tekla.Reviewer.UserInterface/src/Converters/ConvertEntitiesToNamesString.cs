/*
 * Converter exported for composition whose conversion back always throws NotSupportedException, so
 * it suits one-way bindings only.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.Windows.Data;

  [Export(typeof(ConvertEntitiesToNamesString))]
  [ValueConversion(typeof(IEnumerable), typeof(string))]
  public partial class ConvertEntitiesToNamesString : IValueConverter
  {
		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
			throw new NotSupportedException();
    }

    /// <summary>
    /// Set by composition; the private getter means only this class can read it.
    /// </summary>
    [Import(typeof(IModelParts))]
    public IModelParts ModelParts { private get; set; }
  }
}
