/*
 * Acts as a XAML markup extension that is also the binding's value converter. Setting Convert or
 * ConvertBack to an expression string compiles it into an Evaluator delegate right away, and each
 * binding call runs that delegate with its four inputs. A direction with no delegate returns
 * DependencyProperty.UnsetValue. The inputs are written to debug output only while
 * EnableDebugOutput is true.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Tekla.WPF.Code
{
	[MarkupExtensionReturnType(typeof(IValueConverter))]
	[Localizability(LocalizationCategory.NeverLocalize)]
	[ContentProperty("Convert")]
	public sealed class Converter : MarkupExtension, IValueConverter
	{
		private delegate object Evaluator(object Value, Type TargetType, object Parameter, CultureInfo Culture);
		/// <summary>
		/// Shared by all instances; the delegate's parameters match the four values the binding
		/// passes to the converter.
		/// </summary>
		private static readonly Compiler<Evaluator> Compiler = new Compiler<Evaluator>
		{
			Signature = "object Invoke(dynamic Value, Type TargetType, dynamic Parameter, CultureInfo Culture)",
			MethodBody = "return {0};"
		};

		private string convertCode;
		private string convertBackCode;
		private Evaluator convertEvaluator;
		private Evaluator convertBackEvaluator;


		public Converter()
		{
		}

		public Converter(string convertCode)
		{
			this.Convert = convertCode;
		}


		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// The extension instance itself is the converter handed to the binding, so its
			// compiled delegates are used directly.
			return this;
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (EnableDebugOutput)
			{
				DebugOutput.WriteNameAndValueLine(this, "Convert", "Value", value);
				DebugOutput.WriteNameAndValueLine(this, "Convert", "TargetType", targetType);
				DebugOutput.WriteNameAndValueLine(this, "Convert", "Parameter", parameter);
				DebugOutput.WriteNameAndValueLine(this, "Convert", "Culture", culture);
			}

			if (this.convertEvaluator != null)
				return this.convertEvaluator(value, targetType, parameter, culture);

			// UnsetValue tells the binding that no value was produced, so it uses its fallback
			// instead.
			return DependencyProperty.UnsetValue;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (EnableDebugOutput)
			{
				DebugOutput.WriteNameAndValueLine(this, "ConvertBack", "Value", value);
				DebugOutput.WriteNameAndValueLine(this, "ConvertBack", "TargetType", targetType);
				DebugOutput.WriteNameAndValueLine(this, "ConvertBack", "Parameter", parameter);
				DebugOutput.WriteNameAndValueLine(this, "ConvertBack", "Culture", culture);
			}

			if (this.convertBackEvaluator != null)
				return this.convertBackEvaluator(value, targetType, parameter, culture);

			return DependencyProperty.UnsetValue;
		}


		public bool EnableDebugOutput
		{
			get; set;
		}

		public string Convert
		{
			get { return this.convertCode; }
			// The text is stored and compiled in one step, and the new delegate replaces any
			// earlier one.
			set { this.convertEvaluator = Compiler.Compile(this, this.convertCode = value); }
		}

		public string ConvertBack
		{
			get { return this.convertBackCode; }
			set { this.convertBackEvaluator = Compiler.Compile(this, this.convertBackCode = value); }
		}
	}
}
