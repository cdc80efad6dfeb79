/*
 * One-way converter that shows a localized label only for constraints built on clash criteria. Any
 * other input, including null or a constraint with different criteria, yields null.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Data;

  using Tekla.Reviewer.Primitives;
  using Tekla.Reviewer.Resources;

  [Export(typeof(ConstrainToTemplateNameConverter))]
  [ValueConversion(typeof(Constraint), typeof(string))]
  public class ConstrainToTemplateNameConverter : IValueConverter
  {
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      var constraint = value as Constraint;
      if (constraint != null && constraint.Criteria is ClashCriteria)
      {
        return Application.Current.FindStringResource("ConstrainToTemplateNameConverter.ConvertResult");
      }

      return null;
    }

    /// <summary>
    /// Throwing NotSupportedException means bindings using this converter can only flow from source
    /// to target.
    /// </summary>
    public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
