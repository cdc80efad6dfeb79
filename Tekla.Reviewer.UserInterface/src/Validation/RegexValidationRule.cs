/*
 * Accepts a value whose string form matches Pattern anywhere, ignoring case, and rejects null or
 * non-matching values with ErrorMessage.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.UserInterface.Validation
{
	public class RegexValidationRule : ValidationRule
	{
		private string _pattern;
		private Regex _regex;

		public RegexValidationRule()
		{
			ErrorMessage = Application.Current.FindStringResource("RegexValidationRule.ValueInvalid");
		}

		public string ErrorMessage { get; set; }

		public string Pattern
		{
			get { return _pattern; }
			set
			{
				_pattern = value;
				// The regex is built once per assignment rather than per validation, so Pattern
				// must be set before Validate runs.
				_regex = new Regex(_pattern, RegexOptions.IgnoreCase);
			}
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			if (value == null || !_regex.Match(value.ToString()).Success)
			{
				return new ValidationResult(false, ErrorMessage);
			}
			return new ValidationResult(true, null);
		}
	}
}
