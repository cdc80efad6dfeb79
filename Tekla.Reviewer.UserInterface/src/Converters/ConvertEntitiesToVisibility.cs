/*
 * Reports whether a set of model objects is fully, partly or not visible in the workspace, as
 * true, null or false. Convert takes the first enumerable among the bound values, flattens it into
 * reference objects through TranslateParameter and compares that set with the visible objects.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.Linq;
  using System.Windows.Data;

  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.Reviewer.Resources;

  [Export(typeof(ConvertEntitiesToVisibility))]
  internal class ConvertEntitiesToVisibility : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var parameterObject = values.OfType<IEnumerable>().FirstOrDefault();
      var translatedParameter = TranslateParameter(parameterObject);
      var visibleObjects = Workspace.Objects.Visible.ToHashSet();
      // An empty translated set counts as a subset of anything, so no input, or input with no
      // resolvable objects, gives true.
      if (visibleObjects.IsSupersetOf(translatedParameter))
      {
        return true;
      }

      if (visibleObjects.Overlaps(translatedParameter))
      {
        return null;
      }

      return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      return new object[] { };
    }

	  /// <summary>
	  /// Recursive flattening: reference objects are kept, strings are passed as identifiers to
	  /// ModelParts.GetParts and replaced by their parts' reference objects, and nested enumerables
	  /// are flattened the same way. Duplicates collapse in the set.
	  /// </summary>
	  private IEnumerable<ReferenceObject> TranslateParameter(object parameter)
	  {
		  HashSet<ReferenceObject> entities = new HashSet<ReferenceObject>();
		  if (parameter is ReferenceObject)
		  {
			  entities.Add((ReferenceObject)parameter);
		  }

		  IEnumerable list = parameter as IEnumerable;
		  if (list != null)
		  {
			  entities.UnionWith(list.OfType<ReferenceObject>());
			  entities.UnionWith(list.OfType<string>().SelectMany(id => ModelParts.GetParts(id)).Select(part => part.ReferenceObject));
			  foreach (IEnumerable subList in list.OfType<IEnumerable>())
			  {
				  entities.UnionWith(TranslateParameter(subList));
			  }
		  }

		  return entities;
	  }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }
    [Import(typeof(IModelParts))]
    public IModelParts ModelParts { get; set; }
  }
}
