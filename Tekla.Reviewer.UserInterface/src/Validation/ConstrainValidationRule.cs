/*
 * Refuses to save a constraint edit, read from the first IConstraintInfo in a binding group, while
 * it is incomplete or still being analysed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Issues;

namespace Tekla.Reviewer.UserInterface.Validation
{
	public class ConstrainValidationRule : ValidationRule
	{
		public IEnumerable Library { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var bindingGroup = value as BindingGroup;
			if (bindingGroup != null)
			{
				var constraintInfo = bindingGroup.Items.OfType<IConstraintInfo>().FirstOrDefault();
				if (constraintInfo != null)
				{
					var filteredList = constraintInfo.Constraint.Criteria as ClashCriteria;
					if (filteredList != null)
					{
						// For clash criteria, zero filter descriptors and exactly one are both
						// rejected, each with its own message, so at least two must be defined.
						if (!filteredList.CompositeFilterDescriptors.Any())
						{
							return new ValidationResult(false, Application.Current.FindStringResource("ConstrainValidationRule.UndefinedObject"));
						}
						if (filteredList.CompositeFilterDescriptors.Count() == 1)
						{
							return new ValidationResult(false, Application.Current.FindStringResource("ConstrainValidationRule.SeveralUndefinedObjects"));
						}
					}

					// Checked after the criteria, so too few descriptors is reported first;
					// otherwise any IsAnalysing value other than false blocks saving.
					if (constraintInfo.IsAnalysing != false)
					{
						return new ValidationResult(false, Application.Current.FindStringResource("ConstrainValidationRule.CannotSaveChanges"));
					}
				}				
			}
			return ValidationResult.ValidResult;
		}
	}
}
