/*
 * Describes a composite filter in words for display. It picks a localized label from how many
 * filter descriptors the filter holds and, for a single one, from the property that descriptor
 * filters on. Model and model group filters also look up the target's name in ProjectData.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;

  using Tekla.Reviewer.Analysis;
  using Tekla.Reviewer.Primitives;
  using Tekla.Reviewer.Resources;

  [Export(typeof(ConvertEntitySelectorToString))]
  [ValueConversion(typeof(CompositeFilterDescriptor), typeof(string))]
  public class ConvertEntitySelectorToString : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var entity = value as CompositeFilterDescriptor;
      if (entity == null)
      {
        return null;
      }

      // All objects      
      if (!entity.FilterDescriptors.Any())
      {
        return Application.Current.FindStringResource("ConvertEntitySelectorToString.AllObjects");
      }

      // Something else
      if (entity.FilterDescriptors.Count() == 1)
      {
        // Exactly one descriptor here. Its property decides the label, and a property not matched
        // below falls through to the custom-set label.
        var descriptor = entity.FilterDescriptors.First();

        // An identifier filter is labelled by how it was defined: from visible objects, from
        // selected objects, or otherwise as a custom set.
        if (string.Equals(descriptor.Property, ModelPartProperties.Identifier))
        {
          if (entity.DefinedFrom == DefinedFrom.Visible)
          {
            return Application.Current.FindStringResource("ConvertEntitySelectorToString.VisibleObjects");
          }

          if (entity.DefinedFrom == DefinedFrom.Selected)
          {
            return Application.Current.FindStringResource("ConvertEntitySelectorToString.SelectedObjects");
          }

          // Custom set of objects
          return Application.Current.FindStringResource("ConvertEntitySelectorToString.CustomSetOfObjects");
        }

        if (string.Equals(descriptor.Property, ModelPartProperties.ModelFileIdentifier))
        {
          // If the lookup gives null, the name argument becomes the localized unavailable text, so
          // the label still renders. The model group branch below follows the same pattern.
          var model = ProjectData.ModelFiles[descriptor.Value as string];
          // The resource string serves as the format string, with the model name as its single
          // argument.
          return string.Format(
            Application.Current.FindStringResource("ConvertEntitySelectorToString.Model_"),
            model == null ? Application.Current.FindStringResource("ConvertEntitySelectorToString.Unavailable") : model.Name);
        }

        if (string.Equals(descriptor.Property, ModelPartProperties.ModelGroupIdentifier))
        {
          var group = ProjectData.ModelGroups[descriptor.Value as string];
          return string.Format(
            Application.Current.FindStringResource("ConvertEntitySelectorToString.ModelGroup_"),
            group == null ? Application.Current.FindStringResource("ConvertEntitySelectorToString.Unavailable") : group.Name);
        }

        // Custom set of objects
        return Application.Current.FindStringResource("ConvertEntitySelectorToString.CustomSetOfObjects");
      }

      // Complex filter
      return Application.Current.FindStringResource("ConvertEntitySelectorToString.ComplexFilter");
    }

    /// <summary>
    /// Throws NotImplementedException, so the converter works one way only.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    [Import(typeof(IProjectData))]
    public IProjectData ProjectData { private get; set; }
  }
}
