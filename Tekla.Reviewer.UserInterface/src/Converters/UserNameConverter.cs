/*
 * Turns a person identifier into that person's display name using ProjectData. When no person is
 * found, it returns the bound value unchanged.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows.Data;

  using Tekla.Reviewer.Primitives;

  [Export(typeof(UserNameConverter))]
  [ValueConversion(typeof(string), typeof(string))]
  public class UserNameConverter : IValueConverter
  {
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      // A value that is not a string reaches the lookup as null. A null result returns the
      // original value.
      var person = ProjectData.Persons[value as string];
      if (person == null)
      {
        // Unexpected input
        return value;
      }

      return person.DisplayName;
    }

    public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    [Import(typeof(IProjectData))]
    public IProjectData ProjectData { private get; set; }
  }
}
