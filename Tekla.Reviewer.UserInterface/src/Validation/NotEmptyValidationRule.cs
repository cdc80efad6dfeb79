/*
 * Rejects a null or empty string with ErrorMessage, which defaults to a localized resource text
 * and can be replaced per rule.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.UserInterface.Validation
{
	public class NotEmptyValidationRule : ValidationRule
	{
		public NotEmptyValidationRule()
		{
			ErrorMessage = Application.Current.FindStringResource("NotEmptyValidationRule.IsRequired");
		}
		public string ErrorMessage { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The value must be a string or null; whitespace alone passes.
			string text = (string)value;
			if (string.IsNullOrEmpty(text))
			{
				return new ValidationResult(false, ErrorMessage);
			}
			return ValidationResult.ValidResult;
		}
	}
}
