using System;
using System.Windows;
using System.Windows.Markup;

namespace Tekla.WPF.Code {
    /// <summary>
    /// Defines an inline script (C# code) markup extension class that can be used on data binding expressions and which allows the evaluation of C# expressions / code that can be easier written and readable than classic binding paths or converters.
    /// </summary>
    [ContentProperty("Expression")]
    [MarkupExtensionReturnType(typeof(object))]
    [System.Windows.Localizability(System.Windows.LocalizationCategory.NeverLocalize)]
    public sealed class Eval : MarkupExtension {
        /// <summary>
        /// One compiler is shared by every Eval instance. The expression text is placed into
        /// "return {0};", so it must be a single C# expression that yields a value. Inside it, the
        /// bound object is reachable as the dynamic Parameter.
        /// </summary>
        static readonly Compiler<Evaluator> Compiler = new Compiler<Evaluator> { Signature = "object Invoke(dynamic Parameter)", MethodBody = "return {0};" };
        delegate object Evaluator(object Parameter);
        string expressionCode;
        Evaluator expressionEvaluator;

        /// <summary>
        /// Initializes a new instance of the <see cref="Eval"/> class.
        /// </summary>
        public Eval() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Eval"/> class.
        /// </summary>
        /// <param name="expressionCode">The expression code.</param>
        public Eval(string expressionCode) {
            // Goes through the property so this form compiles the expression at construction, just
            // like setting Expression later.
            this.Expression = expressionCode;
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is set as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the extension is applied.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            if(EnableDebugOutput)
                DebugOutput.WriteNameAndValueLine(this, "Expression", "Parameter", Parameter);

            // The evaluator runs once, when the value is provided. Later changes to Parameter do
            // not re-evaluate it. Without a compiled evaluator, UnsetValue tells WPF that no value
            // was produced.
            return expressionEvaluator != null
                 ? expressionEvaluator(Parameter)
                 : DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance enables debug messages to be written to the debug-output window while the application is being executed.
        /// </summary>
        public bool EnableDebugOutput { get; set; }

        /// <summary>
        /// Gets or sets the parameter class to use within the code expression; the code can then refer to the object as a <see langword="dynamic"/> with the designated parameter name Parameter.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Gets or sets the script code to be evaluated in form of an expression.
        /// </summary>
        public string Expression {
            get { return expressionCode; }
            // Each assignment stores the text and recompiles it. If the evaluator ends up null,
            // ProvideValue falls back to UnsetValue.
            set { this.expressionEvaluator = Compiler.Compile(this, expressionCode = value); }
        }
    }
}
