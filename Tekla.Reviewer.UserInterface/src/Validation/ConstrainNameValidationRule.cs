/*
 * Checks that a constraint or other named primitive being edited has a name that is present and
 * not already used by another item in Library. Validate pulls the item out of a binding group,
 * preferring the Constraint of an IConstraintInfo and falling back to a plain NamedPrimitive, and
 * passes it to NameIsNotEmptyAndUniq.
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
	public class ConstrainNameValidationRule : ValidationRule
	{
		public ConstrainNameValidationRule()
		{
		}

		public IEnumerable Library { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var bindingGroup = value as BindingGroup;
			if (bindingGroup != null)
			{
				var constraintInfo = bindingGroup.Items.OfType<IConstraintInfo>().FirstOrDefault();
				NamedPrimitive namedPrimitive = constraintInfo != null ? constraintInfo.Constraint : bindingGroup.Items.OfType<NamedPrimitive>().FirstOrDefault();
				if (namedPrimitive != null)
				{
					var result = NameIsNotEmptyAndUniq(namedPrimitive, cultureInfo);
					if (result != ValidationResult.ValidResult)
					{
						return result;
					}
				}
			}
			return ValidationResult.ValidResult;
		}

		public ValidationResult NameIsNotEmptyAndUniq(NamedPrimitive namedPrimitive, CultureInfo cultureInfo)
		{
			if (namedPrimitive != null)
			{
				if (string.IsNullOrEmpty(namedPrimitive.Name))
				{
					return new ValidationResult(false, Application.Current.FindStringResource("ConstrainNameValidationRule.NameRequired"));
				}

				if (Library != null)
				{
					// Items with the same Identifier are skipped so an item never clashes with its
					// own entry, and names are compared by the culture's rules. Example: renaming
					// item 2 to a name item 1 already holds fails, while item 1 keeping that name
					// passes.
					var nameExists = Library.OfType<NamedPrimitive>()
										   .Where(primitive => !primitive.Identifier.Equals(namedPrimitive.Identifier))
										   .Any(primitive => cultureInfo.CompareInfo.Compare(primitive.Name, namedPrimitive.Name) == 0);
					if (nameExists)
					{
						return new ValidationResult(false, Application.Current.FindStringResource("ConstrainNameValidationRule.NameExists"));
					}
				}
			}
			return ValidationResult.ValidResult;
		}
	}
}
